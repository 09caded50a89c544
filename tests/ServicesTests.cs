/*
 * Drives the game through console commands and checks the options toggles, the master mixer
 * volume, button sounds and mixer snapshots, sharing, and the addresses that link buttons open.
 * Results are read from the engine host's captured output lines, scene objects, the audio mixer
 * and the saved PlayerData.json. Game.Start gives each test a fresh data folder unless a folder is
 * passed back in, so a second Start on the same folder reads what the first run saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Reads the exposed mixer parameter masterVolume through the audio manager on the game
    /// manager's audio object. The tests expect -80 while muted or stopped and 0 while audible.
    /// </summary>
    static float MasterVolume()
    {
        Game.Get<GameManager>().AudioGameObject.GetComponent<AudioManager>().m_MasterMixer.GetFloat("masterVolume", out float volume);
        return volume;
    }

    /// <summary>
    /// Returns the active flags of MuteOn, MuteOff, GuidesHidden and GuidesShown in that fixed
    /// order, so every expected array below is read position by position.
    /// </summary>
    static bool[] Toggles() => new[] { "MuteOn", "MuteOff", "GuidesHidden", "GuidesShown" }.Select(n => ConsoleHost.Find(n).activeSelf).ToArray();

    [Fact]
    public void OptionsTogglesShowTheSavedStateAndSurviveARestart()
    {
        string dataPath = Game.Start();
        Game.Run("click OptionsButton");
        // A fresh save shows MuteOff and GuidesHidden active and the other two inactive.
        Assert.Equal(new[] { false, true, true, false }, Toggles());
        // Clicking each active toggle swaps it with its pair, and the mute also drives the master
        // volume to -80.
        Game.Run("click MuteOff\nclick GuidesHidden");
        Assert.Equal(new[] { true, false, false, true }, Toggles());
        Assert.Equal(-80f, MasterVolume());
        Game.Run("click OptionsCloseButton");

        // Restarting on the same folder proves that the toggles and the mute were saved to disk
        // and not only held in memory.
        Game.Start(dataPath);
        Game.Run("click OptionsButton");
        Assert.Equal(new[] { true, false, false, true }, Toggles());
        Assert.Equal(-80f, MasterVolume());
    }

    [Fact]
    public void MusicFadesInAndAudioMutesWhileTimeStopsOrTheGameIsInTheBackground()
    {
        Game.Start();
        AudioSource theme = ConsoleHost.Find("MainTheme").GetComponent<AudioSource>();
        // The theme's volume must be between 0.15 and 0.25 after one second and exactly 1 after
        // 5.5 seconds, so the fade-in is gradual.
        Game.Run("wait 1");
        Assert.InRange(theme.volume, 0.15f, 0.25f);
        Game.Run("wait 4.5");
        Assert.Equal(1f, theme.volume);

        // Runs each newline-separated command in turn and records the master volume right after
        // it, giving one value per command.
        float[] volumes(string commands)
        {
            return commands.Split('\n').Select(c => { Game.Run(c); return MasterVolume(); }).ToArray();
        }
        // A frame run with timeScale at zero must read muted. The next sequence then expects
        // audible after a wait, muted after pause on, still muted during the pause, and audible
        // again after pause off.
        Time.timeScale = 0f;
        float stopped = volumes("wait 0.1")[0];
        Time.timeScale = 1f;
        Assert.Equal(new[] { -80f, 0f, -80f, -80f, 0f }, new[] { stopped }.Concat(volumes("wait 0.1\npause on\nwait 1\npause off")));

        // Once the player has muted, neither stopped time nor a pause and unpause may bring the
        // sound back, so all three readings stay at -80.
        Game.Get<PlayerData>().toggleMute();
        Time.timeScale = 0f;
        Game.Run("wait 0.1");
        Time.timeScale = 1f;
        Assert.Equal(new[] { -80f, -80f, -80f }, volumes("wait 0.1\npause on\npause off"));
    }

    [Fact]
    public void ButtonsPlayTheirSoundsAndSwitchTheMixerSnapshots()
    {
        Game.Start();
        // The expected log pairs each panel opening with a Click sound and a LowpassOn snapshot,
        // and each closing with Back and LowpassOff. Holding the scroll button plays Sound1, and
        // PlayButton switches to the InGame snapshot over 0.9 s.
        Game.Run("click OptionsButton\nclick GuidesHidden\nclick OptionsCloseButton\nclick CollectionButton\nhold ScrollLeftButton 0.1\nclick CollectionCloseButton\nclick PlayButton");
        Assert.Equal(new[] { "Sound: Click", "Mixer snapshot: LowpassOn in 0.33 s", "Sound: Toggle", "Sound: Back", "Mixer snapshot: LowpassOff in 0.33 s",
            "Sound: Click", "Mixer snapshot: LowpassOn in 0.33 s", "Sound: Sound1", "Sound: Back", "Mixer snapshot: LowpassOff in 0.33 s", "Sound: PlayButton", "Mixer snapshot: InGame in 0.9 s" },
            EngineHost.Output.Where(l => l.StartsWith("Sound: ") || l.StartsWith("Mixer snapshot")));
    }

    [Fact]
    public void SharingPrintsWhatItSendsAndAShareCountsOnceARound()
    {
        string dataPath = Game.Start();
        Game.Run("click OptionsButton\nclick ShareTextButton\nclick ShareLinkButton\nclick ShareScreenButton\nclick OptionsCloseButton");
        // The filter keeps the share lines and any line starting with the data folder. The fourth
        // kept line is the saved screenshot path, which the image share line must name.
        string[] shared = EngineHost.Output.Where(l => l.StartsWith("Share: ") || l.StartsWith(dataPath)).ToArray();
        string oneStep = shared[3];
        Assert.Matches("^Share: text \".+\"$", shared[0]);
        Assert.Matches("^Share: URL http://.+/$", shared[1]);
        Assert.StartsWith("Share: image " + oneStep + " \"", shared[2]);
        Assert.True(File.Exists(oneStep));

        // A first round is played until the summary shows. Two clicks on its share button in one
        // round must count once: there is a single achievement entry at 100, and the saved
        // lifetime count is 1.
        Game.Run(Game.FirstPlay + "\nwait 15");
        Assert.True(ConsoleHost.Find("SummaryPanel").activeSelf);
        Game.Run("click ShareButton\nclick ShareButton");
        string summary = EngineHost.Output.Last(l => l.StartsWith("Share: image ")).Split(' ')[2];
        // The summary image is a file other than the options screenshot and is also saved under
        // the data folder.
        Assert.NotEqual(oneStep, summary);
        Assert.True(File.Exists(summary) && summary.StartsWith(dataPath));
        Assert.Equal(new[] { ("ACHIEVEMENT_ID_SHARE", 100.0) }, Social.Active.Progress);
        Assert.Contains("\"lifetimeRoundShareCount\":1,", File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));

        // A retry starts a new round, so one more share raises the lifetime count to 2.
        Game.Run("click RetryButton\nwait 15\nclick ShareButton");
        Assert.Equal(2, Game.Get<PlayerData>().playerState.lifetimeRoundShareCount);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EachLinkOpensItsAddress()
    {
        Game.Start();
        Game.Run("click OptionsButton\nclick RateUsButton\nclick FacebookButton\nclick TwitterButton\nclick PrivacyPolicyButton\nclick SupportEmailButton");
        // Each link button logs an OpenURL line; the text after the nine-character prefix is the
        // address opened.
        string[] urls = EngineHost.Output.Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9)).ToArray();
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", urls[0]);
        // The first social button logs two addresses, an app scheme and then a web page, so four
        // addresses sit between the store link and the mail link.
        Assert.Equal(new[] { "fb://page/FACEBOOK_PAGE_ID", "https://facebook.com/FACEBOOK_PAGE_ID",
            "https://twitter.com/intent/follow?user_id=YOUR_TWITTER_USER_ID", "http://studio.example/privacy-policy.html" }, urls.Skip(1).Take(4));
        // The mail link must be percent-encoded, with %20 for spaces and %2C for commas, and must
        // not contain the + that form encoding would put for spaces.
        Assert.StartsWith("mailto:support@gamestudio.example?subject=Subject%20Here&body=Thank%20you%20for%20taking%20the%20time%20to%20contact%20us.%20%20If", urls[5]);
        Assert.Contains("%2C%20please", urls[5]);
        Assert.DoesNotContain("+", urls[5]);
    }
}
