/*
 * Drives the 360 scene end to end through the session's text commands (download, tap, look, head,
 * wait, drag, gyro, key) and checks the results through printed fields, shown objects and UI text.
 * Each test starts with Open, which downloads a project, starts it from the project list and loads
 * Scene360, waiting out the header unless asked not to. Most tests then issue "head 14 0" so the
 * floating menu locks and its buttons respond. The path constants name the living room and kitchen
 * pin boxes and the menu roots, and tests build child paths from them.
 */
using UnityEngine;
using Xunit;

/// <summary>The 360 view (jobs 24–37) and the rules they rest on, driven as a user does.</summary>
public class Scene360Tests : AppSession
{
    /// <summary>
    /// Menu ends with a slash so tests can append child names to it directly, and Settings builds
    /// on it the same way.
    /// </summary>
    const string Green = "Green Garden House", Menu = "FloatingMenu/MenuFloating/";
    const string Living = "ContainerPinPoint/BoxPinPoin-11", Kitchen = "ContainerPinPoint/BoxPinPoin-12";
    /// <summary>
    /// Each room's move pin sits under the other room's box, so ToKitchen is a child of Living and
    /// can only be reached while the living room is shown.
    /// </summary>
    const string ToKitchen = Living + "/PinpoinClone_PinPoinMoveTo-12", ToLiving = Kitchen + "/PinpoinClone_PinPoinMoveTo-11";
    const string Sofa = Living + "/PinpoinClone_PinPoinDescription-1102", Settings = Menu + "ContainerSettingsMenu/";

    /// <summary>Downloads a project, opens its detail page and the 360 view, and waits for the header to fade.</summary>
    static void Open(string project = Green, bool wait = true)
    {
        DownloadProject(project);
        // DownloadProject fetches the data first. This command then opens the project through the
        // list's own path, on the IdProject object whose path joins ObjectProject and the project
        // name with a tilde.
        Run("ListProjectManager.DownloadProject \"Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~" + project + "/IdProject\"");
        Run("LoadSceneManager.LoadScene Scene360");
        // Three seconds covers the header fade. Tests that check the header, or the rule that gaze
        // waits for it, pass wait: false.
        if (wait) Run("wait 3");
    }

    /// <summary>
    /// The main texture's name identifies which room, style and Day/Night picture is on screen.
    /// </summary>
    static string Picture() => Print("FloatingMenuManager.rend.mainTexture.name");

    /// <summary>
    /// GameObject.Find returns only active objects, so calling this on a hidden path throws instead
    /// of returning empty text.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void OpeningShowsProjectWithFirstRoom()
    {
        Open(wait: false);
        // This is read before any wait, while the header is still showing.
        Assert.Equal(Green, Text("CameraContainer/Main Camera/HeaderFirst/TextProject"));
        Assert.True(Shown("CameraContainer/Main Camera/HeaderFirst"));
        Run("wait 3");
        Assert.False(Shown("CameraContainer/Main Camera/HeaderFirst"));
        Assert.Equal("True", Print("FloatingMenuManager.canPlay"));
        Assert.Equal("p1_living_modern_siang.jpg", Picture());
        Assert.Equal("Kitchen", Text(ToKitchen + "/MoveTo/Label/Canvas/Text"));
        Assert.True(Shown(Sofa));
        Assert.False(Shown(Kitchen));
        Assert.Equal("Night", Text(Menu + "IconMenu-SiangMalam/Text"));
        // A tilt of 14 locks the menu, and its buttons need the lock before a tap counts (see
        // MenuButtonsIgnoredWhileMenuIsNotLocked).
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Style");
        Assert.Equal("Modern", Text(Menu + "ContainerStyleMenu/BoxStyle-11/MenuStyleRoom-111/Icon/Text"));
        Run("tap " + Menu + "IconMenu-Layout");
        Assert.True(Shown(Menu + "ContainerLayoutMenu/ImageLayout/PinLayout-11"));
        Assert.True(Shown(Menu + "ContainerLayoutMenu/ImageLayout/PinLayout-12"));
    }

    [Fact]
    public void GazeFillsCircleFiresAndBackdropResets()
    {
        Open();
        Run("look " + ToKitchen);
        Run("wait 0.5");
        // Print returns text, so the fill is parsed with the invariant culture to read a decimal
        // point the same way on any machine locale. After half a second of gaze it must already be
        // past 0.3.
        Assert.True(float.Parse(Print("FloatingMenuManager.circleProgress.fillAmount"), System.Globalization.CultureInfo.InvariantCulture) > 0.3f);
        // Turning the head onto the backdrop ends the hover, and the fill drops straight to zero
        // instead of draining.
        Run("head -30 0");
        Assert.Equal("0", Print("FloatingMenuManager.circleProgress.fillAmount"));
        Run("look " + ToKitchen);
        // Two seconds of steady gaze completes the circle, and the pin fires as a tap would.
        Run("wait 2");
        Assert.True(Shown(Kitchen));
        Run("tap " + ToLiving);
        Assert.True(Shown(Living));
    }

    [Fact]
    public void MovePinTakesUserToThatRoom()
    {
        Open();
        Run("tap " + ToKitchen);
        Assert.False(Shown(Living));
        Assert.Equal("Living Room", Text(ToLiving + "/MoveTo/Label/Canvas/Text"));
        // The kitchen opens in its own style, classic, not the living room's modern.
        Assert.Equal("p1_kitchen_classic_siang.jpg", Picture());
    }

    [Fact]
    public void DescriptionPinShowsAndHidesItsText()
    {
        Open();
        Run("tap " + Sofa);
        Assert.True(Shown(Sofa + "/Property/Deskripsi"));
        Assert.Equal("Teak wood sofa with linen cushions made by a local craftsman", Text(Sofa + "/Property/Deskripsi/Canvas/Image/Text"));
        // Gazing at a pin whose text is open closes that text, the same as a second tap.
        Run("look " + Sofa);
        Run("wait 3");
        Assert.False(Shown(Sofa + "/Property/Deskripsi"));
    }

    [Fact]
    public void ChoosingAStyleChangesThePicture()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Style");
        Assert.Equal("Close", Text(Menu + "IconMenu-Style/Text"));
        // While a submenu is open the pins container is hidden, so pins can't fire behind it.
        Assert.False(Shown("ContainerPinPoint"));
        Run("tap " + Menu + "ContainerStyleMenu/BoxStyle-11/MenuStyleRoom-113");
        Assert.False(Shown(Menu + "ContainerStyleMenu"));
        Assert.Equal("Styles", Text(Menu + "IconMenu-Style/Text"));
        Assert.Equal("p1_living_rustic_siang.jpg", Picture());

        // The kitchen's only style sits in the middle of the row, where nothing else is in the way of the gaze.
        Run("tap " + ToKitchen);
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Style");
        // Submenu items answer gaze as well as taps. Two seconds on the kitchen's single style
        // picks it and closes the submenu.
        Run("look " + Menu + "ContainerStyleMenu/BoxStyle-12/MenuStyleRoom-121");
        Run("wait 2");
        Assert.False(Shown(Menu + "ContainerStyleMenu"));
    }

    [Fact]
    public void DayNightSwitchChangesThePicture()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-SiangMalam");
        Assert.Equal("Day", Text(Menu + "IconMenu-SiangMalam/Text"));
        Assert.Equal("p1_living_modern_malam.jpg", Picture());
        Run("tap " + Menu + "IconMenu-SiangMalam");
        Assert.Equal("Night", Text(Menu + "IconMenu-SiangMalam/Text"));
        Assert.Equal("p1_living_modern_siang.jpg", Picture());
    }

    [Fact]
    public void LayoutPinTakesUserToThatRoom()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Layout");
        // The layout image shows the project's plan, and its pins carry the same room numbers as
        // the pin boxes.
        Assert.Equal("p1_layout.jpg", GameObject.Find(Menu + "ContainerLayoutMenu/ImageLayout").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Run("tap " + Menu + "ContainerLayoutMenu/ImageLayout/PinLayout-12");
        Assert.False(Shown(Menu + "ContainerLayoutMenu"));
        Assert.Equal("Layout", Text(Menu + "IconMenu-Layout/Text"));
        Assert.True(Shown(Kitchen));
        Assert.Equal("p1_kitchen_classic_siang.jpg", Picture());
    }

    [Fact]
    public void SettingsChangeSpeedVolumeAndVrSimulation()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Settings");
        // Both settings start at 50 % and move 5 % per tap. That gives 50 → 55 → 50 for speed; for
        // volume two ups reach 60, four downs 40, and eight more land exactly on 0.
        Assert.Equal("50 %", Text(Settings + "TextRotateSpeed"));
        Assert.Equal("50 %", Text(Settings + "TextVolume"));
        Run("tap " + Settings + "IconMenu-RotateSpeedUp");
        Assert.Equal("55 %", Text(Settings + "TextRotateSpeed"));
        Run("tap " + Settings + "IconMenu-RotateSpeedDown");
        Assert.Equal("50 %", Text(Settings + "TextRotateSpeed"));
        Run("tap " + Settings + "IconMenu-VolumeUp");
        Run("tap " + Settings + "IconMenu-VolumeUp");
        Assert.Equal("60 %", Text(Settings + "TextVolume"));
        for (int i = 0; i < 4; i++) Run("tap " + Settings + "IconMenu-VolumeDown");
        Assert.Equal("40 %", Text(Settings + "TextVolume"));
        for (int i = 0; i < 8; i++) Run("tap " + Settings + "IconMenu-VolumeDown");
        Assert.Equal("0 %", Text(Settings + "TextVolume"));
        Run("tap " + Settings + "IconMenu-VRSimulation");
        Assert.True(Shown(Settings + "IconMenu-VRSimulation/on"));
        // With simulation on, gyro input turns the VrMouseController, and the half-second wait
        // lets it act over several frames.
        Run("gyro 0 -2 0");
        Run("wait 0.5");
        Assert.NotEqual("0", Print("VrMouseController.transform.eulerAngles.y"));
        Run("tap " + Settings + "IconMenu-VRSimulation");
        Assert.True(Shown(Settings + "IconMenu-VRSimulation/off"));
        // After switching it off, the yaw is sampled and must stay unchanged across another half
        // second.
        string yaw = Print("VrMouseController.transform.eulerAngles.y");
        Run("wait 0.5");
        Assert.Equal(yaw, Print("VrMouseController.transform.eulerAngles.y"));
    }

    [Fact]
    public void HelpRecentersTheView()
    {
        Open();
        // The view is turned 30 degrees so the recenter has something to undo, and the short wait
        // lets the turn take effect.
        Run("head 14 30");
        Run("wait 0.1");
        Run("tap " + Menu + "IconMenu-Help");
        Assert.Equal("Close", Text(Menu + "IconMenu-Help/Text"));
        Run("tap " + Menu + "ContainerHelperMenu/btn_recenter");
        // Recentering returns the controller's yaw to exactly zero.
        Assert.Equal("0", Print("VrMouseController.transform.eulerAngles.y"));
    }

    [Fact]
    public void QuitNoClosesMenuAndYesReturnsToDetailPage()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Quit");
        // No closes only the quit submenu, which restores the button label and the pins.
        Run("tap " + Menu + "ContainerQuitMenu/IconMenu-QuitNo");
        Assert.False(Shown(Menu + "ContainerQuitMenu"));
        Assert.Equal("Quit", Text(Menu + "IconMenu-Quit/Text"));
        Assert.True(Shown("ContainerPinPoint"));
        Run("tap " + Menu + "IconMenu-Quit");
        Run("tap " + Menu + "ContainerQuitMenu/IconMenu-QuitYes");
        // Yes loads the App scene and shows the detail page of the project that was open.
        Assert.Equal("App", EngineHost.CurrentScene);
        Assert.True(Shown("Canvas/PageDetailProyek"));
        Assert.Equal(Green, Text("Canvas/PageDetailProyek/Name"));
    }

    [Fact]
    public void MenuFollowsHeadUntilLookedDownAtAndCanBeClosed()
    {
        Open();
        // The first argument tilts the head and the second turns it. At tilt 0 the menu follows
        // the turn to 90 and stays unlocked.
        Run("head 0 90");
        Assert.Equal("90", Print("MoveMenu.transform.eulerAngles.y"));
        Assert.Equal("False", Print("MoveMenu.cannotMove"));
        // At tilt 14 the menu locks, so the next turn to 100 leaves it at 90.
        Run("head 14 90");
        Assert.Equal("True", Print("MoveMenu.cannotMove"));
        Run("head 14 100");
        Assert.Equal("90", Print("MoveMenu.transform.eulerAngles.y"));
        // Raising the tilt to 30 unlocks the menu, and it catches up to 100.
        Run("head 30 100");
        Assert.Equal("False", Print("MoveMenu.cannotMove"));
        Assert.Equal("100", Print("MoveMenu.transform.eulerAngles.y"));
        Run("head 14 100");
        // The close button hides the whole floating menu, and btn_show_menu, which sits outside
        // it, brings it back.
        Run("tap " + Menu + "btn_close_menu");
        Assert.False(Shown("FloatingMenu/MenuFloating"));
        Run("tap FloatingMenu/btn_show_menu");
        Assert.True(Shown("FloatingMenu/MenuFloating"));

        // The locked menu's icons turned with it: the outermost one and Settings can be gazed at.
        Run("look " + Menu + "IconMenu-SiangMalam");
        Run("wait 2");
        Assert.Equal("Day", Text(Menu + "IconMenu-SiangMalam/Text"));
        Run("head 10 105"); // the backdrop between the icons ends the hover
        Run("look " + Menu + "IconMenu-Settings");
        Run("wait 2");
        Assert.True(Shown(Menu + "ContainerSettingsMenu"));
        // Gazing at icons and crossing the backdrop left the locked menu where it was.
        Assert.Equal("100", Print("MoveMenu.transform.eulerAngles.y"));
    }

    [Fact]
    public void SwipeTurnsTheViewAtTurnSpeed()
    {
        Open();
        Run("drag 28.6 0");
        // At the default speed a drag turns 5 degrees per unit, so 28.6 × 5 = 143.
        Assert.Equal("143", Print("SwipeRotation.transform.eulerAngles.y"));
        // The kitchen pin is now straight ahead of the head.
        Run("head -4.57 0");
        // Two seconds of gaze fire the move pin, as in GazeFillsCircleFiresAndBackdropResets.
        Run("wait 2");
        Assert.True(Shown(Kitchen));
    }

    [Fact]
    public void BackKeyInVrReopensViewInNormalMode()
    {
        // The host is started with true, and the test then expects escape to switch XR off.
        Host.Start(true);
        Open();
        // In VR, escape reloads Scene360 with XR disabled, so the header shows again as on a fresh
        // open.
        Run("key escape");
        Assert.Equal("Scene360", EngineHost.CurrentScene);
        Assert.Equal("False", Print("XRSettings.enabled"));
        Assert.True(Shown("CameraContainer/Main Camera/HeaderFirst"));
        Run("wait 3");
        Assert.Equal("p1_living_modern_siang.jpg", Picture());

        // A scene loader set up with another scene loads that one.
        var loader = new GameObject("Loader").AddComponent<LoadSceneManager>();
        // The loader is given a loading panel and a target name, and within a tenth of a second
        // the scene is App.
        loader.loadingPanel = new GameObject("Loading");
        loader.sceneName = "App";
        Run("wait 0.1");
        Assert.Equal("App", EngineHost.CurrentScene);
    }

    [Fact]
    public void PinLabelsFaceTheViewer()
    {
        Open();
        Transform label = GameObject.Find(ToKitchen + "/MoveTo/Label").transform;
        Vector3 toViewer = (Camera.main.transform.position - label.position).normalized;
        // Both vectors are unit length, so a distance under 0.01 means the label's forward points
        // almost exactly at the camera.
        Assert.True(Vector3.Distance(label.TransformDirection(Vector3.forward), toViewer) < 0.01f);
    }

    // Rules the jobs rest on.

    [Fact]
    public void ProjectWithOneDayStyleAndNoLayoutSaysSo()
    {
        // This project has one style, no night variant and no layout, so each menu icon only posts
        // a message.
        Open("Blue Ocean Apartment");
        // Gazing, as the message clears itself after 2 seconds.
        foreach (var (icon, info) in new[] { ("SiangMalam", "No night style"), ("Layout", "No layout"), ("Style", "No other style") })
        {
            // Looking at the backdrop first ends any earlier hover, so each icon's gaze starts
            // from an empty circle.
            Run("head -30 0");
            Run("look " + Menu + "IconMenu-" + icon);
            // A gaze of 1.5 s is long enough for the message to appear, yet short of the two
            // seconds after which it clears.
            Run("wait 1.5");
            Assert.Equal(info, Text(Menu + "TextInfoMenu"));
        }
        Assert.Equal("Night", Text(Menu + "IconMenu-SiangMalam/Text"));
        Assert.Equal("p2_bedroom_minimalist_siang.jpg", Picture());
        Assert.False(Shown(Menu + "ContainerLayoutMenu"));
        Assert.False(Shown(Menu + "ContainerStyleMenu"));
        // Two more seconds pass the clearing time of the last message.
        Run("wait 2");
        Assert.Equal("", Text(Menu + "TextInfoMenu"));
    }

    [Fact]
    public void MenuButtonsIgnoredWhileMenuIsNotLocked()
    {
        Open();
        // At tilt 0 the menu is unlocked, so this tap neither opens the submenu nor changes the
        // label.
        Run("head 0 0");
        Run("tap " + Menu + "IconMenu-Settings");
        Assert.False(Shown(Menu + "ContainerSettingsMenu"));
        Assert.Equal("Settings", Text(Menu + "IconMenu-Settings/Text"));
    }

    [Fact]
    public void OpenSubmenuKeepsMenuLockedWhenHeadMoves()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Settings");
        // An open submenu keeps the lock even at tilt 40, which unlocks the menu when nothing is
        // open.
        Run("head 40 0");
        Run("tap " + Settings + "IconMenu-VolumeUp");
        Assert.Equal("55 %", Text(Settings + "TextVolume"));
    }

    [Fact]
    public void OneSubmenuAtATimeAndItsButtonClosesIt()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Settings");
        // Opening Help closes Settings, and a second tap on Help closes Help itself, which brings
        // the pins back.
        Run("tap " + Menu + "IconMenu-Help");
        Assert.False(Shown(Menu + "ContainerSettingsMenu"));
        Assert.Equal("Settings", Text(Menu + "IconMenu-Settings/Text"));
        Run("tap " + Menu + "IconMenu-Help");
        Assert.False(Shown(Menu + "ContainerHelperMenu"));
        Assert.Equal("Help", Text(Menu + "IconMenu-Help/Text"));
        Assert.True(Shown("ContainerPinPoint"));
    }

    [Fact]
    public void SettingsStopAtTheirLimits()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Settings");
        // Eleven taps would take the values to 50 − 55 = −5 and 50 + 55 = 105, but they stop at 0
        // and 100.
        for (int i = 0; i < 11; i++)
        {
            Run("tap " + Settings + "IconMenu-RotateSpeedDown");
            Run("tap " + Settings + "IconMenu-VolumeUp");
        }
        Assert.Equal("0 %", Text(Settings + "TextRotateSpeed"));
        Assert.Equal("100 %", Text(Settings + "TextVolume"));
        // At zero speed a drag leaves the view unturned.
        Run("drag 4 0");
        Assert.Equal("0", Print("SwipeRotation.transform.eulerAngles.y"));
    }

    [Fact]
    public void GazeWaitsForHeaderToFade()
    {
        Open(wait: false);
        Run("look " + ToKitchen);
        // A second of gaze while the header is still up leaves the circle empty and the room
        // unchanged.
        Run("wait 1");
        Assert.Equal("0", Print("FloatingMenuManager.circleProgress.fillAmount"));
        Assert.True(Shown(Living));
    }

    [Fact]
    public void SteadyGazeFiresOnceUntilUserLooksAway()
    {
        Open();
        Run("look " + Sofa);
        // Three seconds is more than one fire needs, yet the text toggles only once and ends open
        // rather than closed again.
        Run("wait 3");
        Assert.True(Shown(Sofa + "/Property/Deskripsi"));
        // Looking away and back re-arms the gaze, so the next fire closes the text.
        Run("head -30 0");
        Run("look " + Sofa);
        Run("wait 2");
        Assert.False(Shown(Sofa + "/Property/Deskripsi"));
    }

    [Fact]
    public void RoomChangeReturnsToTheRoomsDefaultStyle()
    {
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-SiangMalam");
        Run("tap " + ToKitchen);
        // A room change drops the Day/Night choice: the label is back to Night and the picture
        // matches a plain move to the kitchen.
        Assert.Equal("Night", Text(Menu + "IconMenu-SiangMalam/Text"));
        Assert.Equal("p1_kitchen_classic_siang.jpg", Picture());
    }

    [Fact]
    public void QuitInVrLeavesVrMode()
    {
        Host.Start(true);
        Open();
        Run("head 14 0");
        Run("tap " + Menu + "IconMenu-Quit");
        Run("tap " + Menu + "ContainerQuitMenu/IconMenu-QuitYes");
        Assert.Equal("App", EngineHost.CurrentScene);
        // Quitting from VR also disables XR on the way back to App.
        Assert.Equal("False", Print("XRSettings.enabled"));
    }

    [Fact]
    public void BackKeyIgnoredInNormalView()
    {
        Open();
        // Outside VR, escape neither reloads the scene nor brings the header back.
        Run("key escape");
        Assert.Equal("Scene360", EngineHost.CurrentScene);
        Assert.False(Shown("CameraContainer/Main Camera/HeaderFirst"));
    }
}
