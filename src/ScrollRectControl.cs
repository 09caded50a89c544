/*
 * Drives a horizontal carousel of skin cubes, with one placeholder and one cube per skin, and
 * array index equal to skin id. Each frame Update finds the placeholder nearest m_Center, and
 * unless a drag is active LerpToCube eases the content toward it and calls NewCubeSelected. That
 * call acts only when the selection changes: it retweens scale and spin, and refreshes the text,
 * the visible cubes and the new badge. Scroll buttons step the selection on a timer, a click on an
 * unowned unlocked cube tries a purchase, and hideShowUI resets the view to the saved skin after
 * Start has built the arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;

public class ScrollRectControl : MonoBehaviour
{

    public GameObject m_Panel;
    public RectTransform m_Content;
    public RectTransform m_Center;
    public GameObject m_ScrollContent;

    public GameObject SelectCubeButton;

    // Distance between cubes
    public int m_DistanceBetweenCubes = 425;

    /// <summary>
    /// Placeholders rest at UNSELECTED_SCALE, and the selected one is tweened up to SELECTED_SCALE.
    /// </summary>
    readonly Vector3 UNSELECTED_SCALE = new Vector3(25.3f, 25.3f, 25.3f);
    readonly Vector3 SELECTED_SCALE = new Vector3(30.3f, 30.3f, 30.3f);

    private GameObject[] m_CubePlaceholders;
    protected GameObject[] m_Cubes;
    /// <summary>
    /// Per-frame scratch array holding each placeholder's horizontal distance from m_Center, sized
    /// to the skin count.
    /// </summary>
    private float[] m_Distance;
    /// <summary>
    /// Set by StartDrag and cleared by EndDrag; while it is set, Update does not snap toward a cube
    /// and clicks are ignored.
    /// </summary>
    private bool m_Dragging;
    /// <summary>
    /// Index of the cube nearest the center, or the target set by scrollToPosition; it is the
    /// current selection for purchases and text.
    /// </summary>
    protected int m_MinObjectNum;
    /// <summary>
    /// Selection that NewCubeSelected last acted on; -1 until the first selection, which skips the
    /// scale tween and the click sound.
    /// </summary>
    protected int lastSelectedCube = -1;

    public GameObject CubePlaceholderTemplatePrefab;
    public GameObject CubeTemplatePrefab;

    protected SkinManager skinManager;
    protected GameManager gameManager;
    protected PlayerData playerData;

    public GameObject txtName;
    public GameObject txtDescription;
    public GameObject txtUnlockedCount;
    public GameObject txtCurrencyCount;

    public GameObject mainMenuCube;

    public AudioClip CantAffordClip;
    public AudioClip CubePurchasedClip;

    public Animator m_NotEnoughAnim;

    /// <summary>
    /// Factor for LerpToCube; 100 makes the first frames jump to the target, and it drops to 6 once
    /// the content is within 25 units.
    /// </summary>
    float lerpSpeed = 100;

    int lastScrollButtonDirection;
    int timesAutoScrolled;
    /// <summary>
    /// Delays between auto-scroll steps while a scroll button is held: the first step is immediate,
    /// then 0.75s, 0.3s, 0.2s, and 0.1s for every step after that.
    /// </summary>
    float[] AUTO_SCROLL_AFTER_DURATIONS = {0, 0.75f, .3f, .2f, .1f};
    float nextTimeToScroll = 0;

    protected bool isScrollButtonDown;
    /// <summary>
    /// False while a jump from scrollToPosition or hideShowUI is in progress, so Update keeps the
    /// chosen target instead of recomputing the nearest cube from positions.
    /// </summary>
    protected bool hasScrolled = false;
    protected bool showing = false;

    public void Start()
    {
        gameManager = GetComponent<GameManager>();
        playerData = gameManager.playerData;
        skinManager = GetComponent<SkinManager>();
        initializeCubes();
    }

    protected void initializeCubes()
    {
        // One slot per skin definition, so index i in every array is skin id i.
        int skinCount = skinManager.getAllSkinDefinitions().Count;
        m_Distance = new float[skinCount];
        m_CubePlaceholders = new GameObject[skinCount];
        m_Cubes = new GameObject[skinCount];

        uiToHideShow.Add(m_Panel);

        // Text fields are added to the toggle list only when txtName is assigned; otherwise only
        // the panel is shown and hidden.
        if (txtName != null)
        {
            uiToHideShow.Add(txtName);
            uiToHideShow.Add(txtDescription);
            uiToHideShow.Add(txtUnlockedCount);
            uiToHideShow.Add(txtCurrencyCount);
        }

        for (int i = 0; i < skinCount; i++)
        {
            initializeCube(i);
        }
    }

    private void initializeCube(int skinIdx)
    {
        // The cube is parented under its placeholder, so scaling the placeholder also scales the
        // cube.
        GameObject cubePlaceholder = Instantiate(CubePlaceholderTemplatePrefab, m_ScrollContent.transform);
        GameObject cube = Instantiate(CubeTemplatePrefab, cubePlaceholder.transform);
        Cube cubeScript = cube.GetComponent<Cube>();
        cubeScript.showHideRays(false);

        cube.gameObject.GetComponent<RectTransform>().transform.localPosition = new Vector3(5.993f, -8.295f, 6.191f);

        m_CubePlaceholders[skinIdx] = cubePlaceholder;
        m_Cubes[skinIdx] = cube;

        cubePlaceholder.gameObject.transform.localScale = UNSELECTED_SCALE;

        skinManager.applySkinToCube(cube, skinIdx);
        skinManager.doUpdate(cube, false);
        // Cubes start hidden; updateVisibleCubes turns on only those near the selection.
        cube.SetActive(false);

        updateCubeState(skinIdx);
    }

    /// <summary>
    /// Refreshes every cube's badges and cost; this is needed after a purchase because each cost
    /// display takes the current currency.
    /// </summary>
    private void updateAllUIStates()
    {
        for (int i = 0; i < m_Cubes.Length; i++)
        {
            updateCubeState(i);
        }

        if (SelectCubeButton != null) // only if we're not in the shop
        {
            updateTextDisplay(m_MinObjectNum);
        }
    }

    private void updateCubeState(int skinIdx)
    {
        Cube cubeScript = getCubeScript(skinIdx);
        CubePlaceholder cubePlaceholderScript = getCubePlaceholderScript(skinIdx);

        cubePlaceholderScript.hideShowNew(playerData.isNewSkin(skinIdx));

        SkinDefinition.SkinData skinDef = skinManager.getSkinById(skinIdx);

        // Clears every indicator first so that only one state's markers remain: a mystery or lock
        // icon when locked, cost and not-owned when unlocked but unpurchased, and none when owned.
        cubePlaceholderScript.hideShowMystery(false);
        cubePlaceholderScript.hideShowLock(false);
        cubePlaceholderScript.showHideCubeCost(false);

        cubeScript.showHideLocked(false);
        cubeScript.showHideNotOwned(false);

        if (playerData.isSkinLocked(skinIdx))
        {
            if (skinDef.isMystery)
            {
                cubePlaceholderScript.hideShowMystery(true);
            }
            else
            {
                cubePlaceholderScript.hideShowLock(true);
            }
            cubeScript.showHideLocked(true);
        }
        else if(!playerData.isSkinPurchased(skinIdx))
        {
            cubePlaceholderScript.showHideCubeCost(true);
            cubeScript.showHideNotOwned(true);
            cubePlaceholderScript.setCubeCost(skinDef.Cost, playerData.playerState.Currency);
        }
        else
        {
            // owned and new
        }
    }

    public void scrollButtonDown(int direction)
    {
        lastScrollButtonDirection = direction;
        // Zero makes the next Update perform the first step at once.
        nextTimeToScroll = AUTO_SCROLL_AFTER_DURATIONS[0];
        timesAutoScrolled = 0;
        isScrollButtonDown = true;

        showScrollbar();
    }

    public void scrollButtonUp()
    {
        isScrollButtonDown = false;

        fadeScrollbar();
    }

    public void scrollToPosition(int skinIdx)
    {
        // Out-of-range targets are ignored, which stops held auto-scrolling at either end of the
        // list.
        if (skinIdx >= m_Cubes.Length || skinIdx < 0)
        {
            // invalid index!
            return;
        }
        hasScrolled = false;
        m_MinObjectNum = skinIdx;
        // Content x for skin i is -i times the spacing; with 425, skin 3 sits at -1275.
        LerpToCube(m_MinObjectNum * -m_DistanceBetweenCubes);
    }

    private Cube getCubeScript(int skinIdx)
    {
        return m_Cubes[skinIdx].GetComponent<Cube>();
    }

    private CubePlaceholder getCubePlaceholderScript(int skinIdx)
    {
        return m_CubePlaceholders[skinIdx].GetComponent<CubePlaceholder>();
    }

    /// <summary>
    /// Center of the window that updateVisibleCubes last turned on, kept apart from
    /// lastSelectedCube so that window can be switched off.
    /// </summary>
    int lastSelectedCubeIdx = -1;

    private void updateVisibleCubes(int selectedCubeIdx)
    {
        // Cubes within two places of the selection stay active; with ten skins, selecting 0
        // activates 0 to 2 and selecting 5 activates 3 to 7.
        int desiredCubeBuffer = 2;

        // Turns off the previous window first; cubes that overlap the new window are turned back
        // on by the loop below.
        if (lastSelectedCubeIdx > -1)
        {
            int turnOffCubesFrom = Mathf.Max(0, lastSelectedCubeIdx - desiredCubeBuffer);
            int turnOffCubesTo = Mathf.Min(m_CubePlaceholders.Length - 1, lastSelectedCubeIdx + desiredCubeBuffer);

            for (int i = turnOffCubesFrom; i <= turnOffCubesTo; i++)
            {
                m_Cubes[i].gameObject.SetActive(false);
            }
        }

        int cubesStartIdx = Mathf.Max(0, selectedCubeIdx - desiredCubeBuffer);
        int cubesEndIdx = Mathf.Min(m_CubePlaceholders.Length - 1, selectedCubeIdx + desiredCubeBuffer);

        // Loop through array
        for (int i = cubesStartIdx; i <= cubesEndIdx; i++)
        {
            // Turn on cubes, or hide them based on the current selection.
            bool show = i >= cubesStartIdx && i <= cubesEndIdx;
            m_Cubes[i].gameObject.SetActive(show);
            // doUpdate is told whether this cube is the selection, and rays are turned on only for
            // the selected cube when that skin is owned.
            skinManager.doUpdate(m_Cubes[i], selectedCubeIdx == i);

            // turn off selection rays
            getCubeScript(i).Rays.SetActive(i == selectedCubeIdx && playerData.isSkinPurchased(selectedCubeIdx));
        }

        lastSelectedCubeIdx = selectedCubeIdx;
    }

    public virtual void Update()
    {
        // Auto-scroll runs even while the view is hidden, because the showing check comes after
        // it.
        if (isScrollButtonDown)
        {
            nextTimeToScroll -= Time.deltaTime;
            if (nextTimeToScroll <= 0)
            {
                // The index grows with each step but stops at the last entry, so after the fourth
                // step the delay stays at 0.1s.
                nextTimeToScroll = AUTO_SCROLL_AFTER_DURATIONS[Math.Min(timesAutoScrolled + 1, AUTO_SCROLL_AFTER_DURATIONS.Length - 1)];
                // Steps from lastSelectedCube, the selection NewCubeSelected last acted on, not
                // from the nearest cube.
                scrollToPosition(lastSelectedCube + lastScrollButtonDirection);
                timesAutoScrolled++;
            }
        }

        if (!showing)
        {
            return;
        }

        if (hasScrolled)
        {
            // Finds the placeholder closest to m_Center on x; on equal distances the later index
            // wins because the loop keeps overwriting.
            for (int i = 0; i < m_CubePlaceholders.Length; i++)
            {
                m_Distance[i] = Mathf.Abs(m_Center.transform.position.x - m_CubePlaceholders[i].transform.position.x);
            }

            float minDistance = Mathf.Min(m_Distance);

            for (int i = 0; i < m_CubePlaceholders.Length; i++)
            {
                if (minDistance == m_Distance[i])
                {
                    m_MinObjectNum = i;
                }
            }
        }

        if (!m_Dragging)
        {
            // Called every frame, so the content keeps easing toward the chosen cube and settles
            // there after a drag ends.
            LerpToCube(m_MinObjectNum * -m_DistanceBetweenCubes);
        }
    }

    private void updateTextDisplay(int skinId)
    {
        SelectCubeButton.SetActive(playerData.isSkinPurchased(m_MinObjectNum));
        GetComponent<UIManager>().updateTotalCurrency();

        SkinDefinition.SkinData skin = skinManager.getSkinById(skinId);

        // Shows the owned count over the total, e.g. "3/12" with three of twelve skins purchased.
        txtUnlockedCount.GetComponent<TextMeshProUGUI>().text = gameManager.playerData.getPurchasedSkinCount() + "/" + skinManager.getAllSkinDefinitions().Count;
        txtName.GetComponent<TextMeshProUGUI>().text = skinManager.getSkinById(skinId).Name;
        string reqText = string.Empty;

        // A locked mystery skin hides its requirements; otherwise each required achievement adds
        // one line.
        if (playerData.isSkinLocked(skinId) && skin.isMystery)
        {
            reqText = "???";
        }
        else
        {
            foreach (RequiredAchievement requiredAchievement in skin.RequiredAchievements)
            {
                reqText = reqText + requiredAchievement.getAchievementDescription(gameManager.playerData, skinManager) + "\n";
            }
        }
        txtDescription.GetComponent<TextMeshProUGUI>().text = reqText;
    }

    public void chooseSelectedSkin()
    {
        // Saves the last selection, not a new pick, and then hides the view.
        gameManager.playerData.playerState.SkinSelected = lastSelectedCube;
        gameManager.playerData.SavePlayerState();
        hideShowUI(false);
    }

    protected void NewCubeSelected()
    {
        // Acts only on a change of selection or before the first one, since LerpToCube calls this
        // every frame.
        if (m_MinObjectNum != lastSelectedCube || lastSelectedCube == -1)
        {
            if (lastSelectedCube > -1)
            {
                // Cancels running tweens on the old placeholder and cube before shrinking it and
                // stopping its spin.
                LeanTween.cancel(m_CubePlaceholders[lastSelectedCube]);
                LeanTween.scale(m_CubePlaceholders[lastSelectedCube], UNSELECTED_SCALE, 0.3f);
                LeanTween.cancel(m_Cubes[lastSelectedCube]);
                m_Cubes[lastSelectedCube].transform.eulerAngles = m_Cubes[lastSelectedCube].transform.eulerAngles.normalized;
                LeanTween.rotateAround(m_Cubes[lastSelectedCube], Vector3.up, 0, 0.3f);
            }

            if (lastSelectedCube == -1)
            {
                // The first selection only starts the endless 18-second spin, without the scale
                // tween or the click sound.
                LeanTween.rotateAround(m_Cubes[m_MinObjectNum], Vector3.up, 360f, 18f).setLoopClamp();
            }
            else
            {
                // The index is copied into a local so the completion callback spins the cube
                // chosen now, even if m_MinObjectNum changes before it runs.
                int selectedCube = m_MinObjectNum;
                LeanTween.scale(m_CubePlaceholders[m_MinObjectNum], SELECTED_SCALE, 0.03f).setDelay(0.1f).setOnComplete(delegate ()
                {
                    LeanTween.rotateAround(m_Cubes[selectedCube], Vector3.up, 360f, 18f).setLoopClamp().setDelay(0);
                });
                gameManager.AudioGameObject.GetComponent<AudioManager>().OnClick();
            }

            if (SelectCubeButton != null) // only if we're not in the shop
            {
                updateTextDisplay(m_MinObjectNum);
            }
            updateVisibleCubes(m_MinObjectNum);
            skinManager.CreateGradient(m_MinObjectNum);

            // seen this skin!
            playerData.seenNewSkin(m_MinObjectNum);
            // Marks the skin as seen and hides its badge now instead of waiting for a full
            // refresh.
            getCubePlaceholderScript(m_MinObjectNum).hideShowNew(false);

            // Virtual, so a subclass can change how the selection is recorded; the change check at
            // the top depends on it.
            setLastSelectedCube();
        }
    }

    protected virtual void setLastSelectedCube()
    {
        lastSelectedCube = m_MinObjectNum;
    }

    void LerpToCube(int position)
    {
        // Mathf.Lerp clamps its factor to 1, so with lerpSpeed 100 any frame of 0.01s or longer
        // lands on the target at once; at 6 and 60 frames per second it closes about a tenth of
        // the gap each frame.
        float newX = Mathf.Lerp(m_Content.anchoredPosition.x, position, Time.deltaTime * lerpSpeed);
        Vector2 newPosition = new Vector2(newX, m_Content.anchoredPosition.y);

        // Measures the position before this frame's move; once it is within 25 units of the
        // selected cube, positions drive the selection again and the easing becomes smooth.
        if (Mathf.Abs(m_Content.anchoredPosition.x - m_MinObjectNum * -m_DistanceBetweenCubes) <= 25)
        {
            hasScrolled = true;
            lerpSpeed = 6;
        }

        m_Content.anchoredPosition = newPosition;
        NewCubeSelected();
    }

    public void OnPointerClick(BaseEventData eventData)
    {
        if (m_Dragging)
        {
            return;
        }
        PointerEventData data = (PointerEventData)eventData;
        // A purchase needs the click to land on the last selected placeholder's hit area, and the
        // current skin must be unlocked and not yet owned.
        if (data.pointerCurrentRaycast.gameObject == getCubePlaceholderScript(lastSelectedCube).HitArea && !playerData.isSkinPurchased(m_MinObjectNum) && playerData.isSkinUnlocked(m_MinObjectNum))
        {
            if (playerData.tryPurchaseSkin(m_MinObjectNum, skinManager.getSkinById(m_MinObjectNum).Cost))
            {
                GetComponent<AudioSource>().PlayOneShot(CubePurchasedClip);
                GameObject.Find("DamagedFlash").GetComponent<DamagedFlash>().TookDamage();
                // After a purchase, newly unlocked skins are checked and every cube's state is
                // refreshed.
                playerData.checkForNewSkinsUnlocked();
                updateAllUIStates();
            }
            else
            {                
                GetComponent<AudioSource>().PlayOneShot(CantAffordClip);
                // The shake starts only if the placeholder has no running tween, so repeated
                // clicks don't stack shakes.
                if (!LeanTween.isTweening(m_CubePlaceholders[m_MinObjectNum]))
                {
                    LeanTween.rotateAround(m_CubePlaceholders[m_MinObjectNum], Vector3.up, 6f, 0.1f).setEase(LeanTween.shake).setLoopClamp().setRepeat(3);
                }
                m_NotEnoughAnim.SetTrigger("activated");
            }
        }
    }

    public void StartDrag()
    {
        m_Dragging = true;
        showScrollbar();
    }

    int horizontalScrollbarTweenId = -1;
    /// <summary>
    /// Fades the scrollbar from its current alpha to 1 over 0.1s; cancelling the stored tween stops
    /// a pending fade from overriding it.
    /// </summary>
    private void showScrollbar()
    {
        float startAlpha = HorizontalScrollbar.GetComponent<CanvasGroup>().alpha;
        LeanTween.cancel(horizontalScrollbarTweenId);
        horizontalScrollbarTweenId = LeanTween.value(startAlpha, 1, 0.1f).setOnUpdate((float val) => { HorizontalScrollbar.GetComponent<CanvasGroup>().alpha = val; }).id;
    }

    public void EndDrag()
    {
        m_Dragging = false;
        fadeScrollbar();
    }

    readonly float SCROLLBAR_FADE_DELAY = 2.3f;
    readonly float SCROLLBAR_FADE_TIME = 0.8f;

    private void fadeScrollbar()
    {
        LeanTween.cancel(horizontalScrollbarTweenId);
        // Waits 2.3s, then fades from 1 to 0 over 0.8s, starting from 1 whatever the current alpha
        // is.
        horizontalScrollbarTweenId = LeanTween.value(1, 0, SCROLLBAR_FADE_TIME).setDelay(SCROLLBAR_FADE_DELAY).setOnUpdate((float val) => { HorizontalScrollbar.GetComponent<CanvasGroup>().alpha = val; }).id;
    }

    public GameObject HorizontalScrollbar;

    List<GameObject> uiToHideShow = new List<GameObject>();

    public void hideShowUI(bool show)
    {
        showing = show;

        // Resets lerping to jump mode and lets hasScrolled block nearest-cube tracking until the
        // content reaches the saved skin.
        lerpSpeed = 100;
        hasScrolled = false;
        m_Content.anchoredPosition = m_CubePlaceholders[gameManager.playerData.playerState.SkinSelected].transform.position;
        LeanTween.cancel(m_Cubes[gameManager.playerData.playerState.SkinSelected]);
        // Shows the saved skin's cube as selected at once, copies the main menu cube's rotation
        // and restarts its spin; these steps run on hide as well as on show.
        m_CubePlaceholders[gameManager.playerData.playerState.SkinSelected].transform.localScale = SELECTED_SCALE;
        m_Cubes[gameManager.playerData.playerState.SkinSelected].transform.rotation = mainMenuCube.transform.rotation;
        LeanTween.rotateAround(m_Cubes[gameManager.playerData.playerState.SkinSelected], Vector3.up, 360f, 18f).setLoopClamp().setDelay(0);
        scrollToPosition(gameManager.playerData.playerState.SkinSelected);

        HorizontalScrollbar.GetComponent<CanvasGroup>().alpha = 1f;
        fadeScrollbar();

        foreach (GameObject go in uiToHideShow)
        {
            go.SetActive(show);
        }

        // All cube states and text are refreshed only when showing.
        if (show)
        {
            updateAllUIStates();
        }
    }
}
