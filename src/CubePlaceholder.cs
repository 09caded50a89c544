/*
 * Drives one cube slot's visuals: each public method switches one assigned child object on or off,
 * and setCubeCost writes the price into the cost text, colored by whether the balance covers it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[SelectionBase]
public class CubePlaceholder : MonoBehaviour
{
	public GameObject Lock;
	public GameObject Mystery;
	public GameObject CubeCost;
	public GameObject TxtCost;
	public GameObject NewCube;
	public GameObject HitArea;

	void Start()
	{
	}

	public void hideShowNew(bool visible)
	{
		NewCube.SetActive(visible);
	}
	public void hideShowMystery(bool visible)
	{
		Mystery.SetActive(visible);
	}

	public void hideShowLock(bool visible)
	{
		Lock.SetActive(visible);
	}

	public void showHideCubeCost(bool visible)
	{
		CubeCost.SetActive(visible);
	}

	public void setCubeCost(int cost, int currentBalance)
	{
		// White when the balance covers the cost (cost 50, balance 50); red when it falls short
		// (balance 49).
		TxtCost.GetComponent<TextMeshProUGUI>().color = currentBalance >= cost ? Color.white : Color.red;
		TxtCost.GetComponent<TextMeshProUGUI>().text = cost.ToString();
	}

	void Update()
	{ }

}
