/*
 * Checks the menu scene reached by booting, with services registered, reminders scheduled and ad
 * calls routed through mocks. Ads stop when the no-ads status is on. The language comes from the
 * saved one, then the system culture, then English. It also covers the name field, the settings
 * window, the saved profile stats and how Play picks or creates a room. Several cases seed prefs
 * and call Host.Boot again, so the values are read by a fresh boot.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Acme.Advertise;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void BootProvidesServicesSchedulesRemindersAndLoadsTheMenu()
        {
            // The base constructor has already booted, and a fresh prefs file makes this the first
            // load.
            Assert.Equal("Menu", Engine.SceneName);
            Assert.NotNull(ServiceProvider.GetSettings());
            Assert.True(ServiceProvider.GetStorage().IsFirstLoad());
            Assert.NotNull(ServiceProvider.GetHashComparer());
            Assert.NotNull(ServiceProvider.GetBannerController());
            Assert.NotNull(ServiceProvider.GetAdSdk());
            Assert.Equal("en", ServiceProvider.GetLanguageManager().CurrentlyLoadedCulture.languageCode);
            // Seven printed reminder lines are expected, and each must contain the same interval.
            string[] reminders = Output.ToString().Split('\n').Where(l => l.Contains("StartRepeatPush")).ToArray();
            Assert.Equal(7, reminders.Length);
            Assert.All(reminders, r => Assert.Contains("604800", r));

            ServiceProvider.GetAnalytics().SendEvent("game.test", new System.Collections.Generic.Dictionary<string, string> { { "a", "1" } });
            ServiceProvider.GetAdController().Show(AdvertiseKind.Video);
            // The analytics and ad mocks print to the console, which Output captures. Events
            // appear as the name followed by key=value pairs in braces.
            Assert.Contains("game.test {a=1}", Output.ToString());
            Assert.Contains("video shown", Output.ToString());
        }

        [Fact]
        public void NoAdsStatusStopsVideoAds()
        {
            // The ad controller is read through its private fields; the mock status is switched on
            // through its concrete type.
            var status = Get<System.Collections.Generic.List<IAdvertiseProvider>>(ServiceProvider.GetAdController(), "providers");
            Assert.Equal(2, status.Count);
            var noAds = Get<INoAdsStatus>(ServiceProvider.GetAdController(), "noAdsStatus");
            ((SdkProxy.MockNoAdsStatus)noAds).On();
            // Only output printed after this point is searched, so earlier video lines do not
            // count.
            string before = Output.ToString();
            ServiceProvider.GetAdController().Show(AdvertiseKind.Video);
            Assert.DoesNotContain("video shown", Output.ToString().Substring(before.Length));
        }

        [Theory]
        [InlineData("", "de-DE", "de")]
        [InlineData("", "fr-FR", "en")]
        [InlineData("ru", "de-DE", "ru")]
        public void LanguageIsTheSavedOneElseTheSystemsElseEnglish(string saved, string culture, string expected)
        {
            // With "GAME" saved, the boot treats this as a returning player and uses the saved
            // LANGUAGE. The cases show an empty value falls back to the UI culture when it has a
            // language (de) and to English otherwise (fr).
            PlayerPrefs.SetString("GAME", "yep");
            PlayerPrefs.SetString("LANGUAGE", saved);
            PlayerPrefs.Save();
            CultureInfo previous = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                // The reboot sits inside try so the UI culture is restored even if the boot
                // throws.
                Host.Boot();
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
            Assert.Equal(expected, ServiceProvider.GetLanguageManager().CurrentlyLoadedCulture.languageCode);
            // The reminder text printed during boot comes from the chosen language.
            Assert.Contains(Say("Push.1"), Output.ToString());
        }

        [Fact]
        public void NameFieldOffersARandomSurnameRerollsAndJoiningStoresTheName()
        {
            var field = Find<UIInput>();
            string first = field.value;
            Assert.NotEmpty(first);
            // A reroll can return the same name, so the button is clicked up to 20 times until the
            // value changes.
            for (int i = 0; i < 20 && field.value == first; i++)
            {
                Assert.True(Host.Click("RandomName"));
            }
            Assert.NotEqual(first, field.value);

            Play("TDM", "Bob");
            Assert.Equal("Bob", PlayerPrefs.GetString("NICKNAME"));
            // After a reboot the saved NICKNAME is put back into the name field.
            Host.Boot();
            Assert.Equal("Bob", Find<UIInput>().value);
        }

        [Fact]
        public void LanguageButtonsCycleWithWraparoundChangeTextsAndSave()
        {
            // The language list runs en, ru, ... pt. Next from en gives ru, two Prev clicks from
            // ru wrap past en to pt, and Next from pt wraps back to en.
            Host.Click("Settings");
            Assert.Equal("ON", Text("MusicLabel"));
            Assert.True(Host.Click("NextLanguage"));
            // Each language has a marker object named by its code, and only the current one is
            // active.
            Assert.True(Shown("ru") && !Shown("en"));
            Assert.Equal(Say("Settings.ON"), Text("MusicLabel"));
            Assert.NotEqual("ON", Text("MusicLabel"));
            Assert.Equal("ru", PlayerPrefs.GetString("LANGUAGE"));

            Host.Click("PrevLanguage");
            Host.Click("PrevLanguage");
            Assert.True(Shown("pt"));
            Assert.Equal("pt", ServiceProvider.GetLanguageManager().CurrentlyLoadedCulture.languageCode);
            Host.Click("NextLanguage");
            Assert.Equal("en", PlayerPrefs.GetString("LANGUAGE"));
        }

        [Fact]
        public void SettingsSwitchMusicAndSoundAndWindowsOpenAndClose()
        {
            // The Music button is hidden until Settings opens, so this click fails.
            Assert.False(Host.Click("Music"));
            Host.Click("Settings");
            Assert.True(Shown("SettingsWindow"));
            Assert.False(Shown("Exit"));
            AudioMixer mixer = Host.Assets.Mixer;

            Host.Click("Music");
            mixer.GetFloat("MusicVol", out float music);
            // Music off sets MusicVol to -80 on the mixer and saves the flag in settings. Two
            // Sound clicks bring SoundVol back to 0 and the label back to ON.
            Assert.Equal(-80f, music);
            Assert.Equal("OFF", Text("MusicLabel"));
            Assert.False(ServiceProvider.GetSettings().musicEnabled);
            Host.Click("Sound");
            Host.Click("Sound");
            mixer.GetFloat("SoundVol", out float sound);
            Assert.Equal(0f, sound);
            Assert.Equal("ON", Text("SoundLabel"));

            Host.Click("CloseSettings");
            Assert.False(Shown("SettingsWindow"));
            Assert.True(Shown("Exit"));
        }

        [Fact]
        public void ProfileShowsTheSavedRounds()
        {
            PlayerPrefs.SetString("GAME", "yep");
            PlayerPrefs.SetFloat("KILLS", 7f);
            PlayerPrefs.SetFloat("DEATHS", 3f);
            PlayerPrefs.SetFloat("WIN", 3f);
            PlayerPrefs.SetFloat("LOSE", 1f);
            PlayerPrefs.SetFloat("DRAW", 2f);
            PlayerPrefs.Save();
            Host.Boot();
            Assert.False(ServiceProvider.GetStorage().IsFirstLoad());
            // Kills and deaths show as saved. Wins show as a percentage of wins plus losses, 3 /
            // (3 + 1) = 75, with draws left out of it.
            Assert.Equal(new[] { "7", "3", "75", "2" }, new[] { "ProfileKills", "ProfileDeaths", "ProfileWins", "ProfileDraws" }.Select(Text));
        }

        [Fact]
        public void PlayWithoutNetworkShowsTheConnectionWindow()
        {
            // With no network, Play shows a window instead of connecting, and the menu scene stays
            // loaded.
            Application.internetReachability = NetworkReachability.NotReachable;
            Host.Click("PlayTDM");
            Assert.True(Shown("ConnectionWindow"));
            Assert.False(PhotonNetwork.connected);
            Host.Click("CloseConnection");
            Assert.False(Shown("ConnectionWindow"));
            Assert.Equal("Menu", Engine.SceneName);
        }

        [Fact]
        public void PlayCreatesARoomOfThatModeAndABlankNameGetsARandomOne()
        {
            // A name of spaces only is replaced by a random one, so the trimmed nickname is not
            // empty.
            Play("DM", "  ");
            Assert.Equal("Game", Engine.SceneName);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal("DM", PhotonNetwork.room.CustomProperties["GAME_TYPE"]);
            Assert.NotEmpty(PhotonNetwork.player.NickName.Trim());
        }

        [Fact]
        public void PlayJoinsAReadyRoomOfThatModeOnly()
        {
            // A ready TDM room is held open elsewhere. A DM Play ignores it and creates its own
            // room, while a TDM Play joins it as a non-master client.
            Room held = Host.HoldRoom("TDM", "RED", string.Empty);
            Play("DM");
            Assert.NotEqual(held, PhotonNetwork.room);
            Host.Click("Leave");
            Host.Wait(0.5f);
            Assert.Equal("Menu", Engine.SceneName);

            Play("TDM");
            Assert.Equal(held, PhotonNetwork.room);
            Assert.False(PhotonNetwork.isMasterClient);
            Assert.Equal("Game", Engine.SceneName);
        }
    }
}
