/*
 * Drives the App scene end to end through text commands passed to Run: menu changes, typing into
 * fields, key presses, waits and calls on the scene's managers. Each test then checks which pages
 * Shown reports, member values read through Print, the toast text, the local database through
 * DatabaseSqlLiteManager, and files under the session folder. The test API server rereads
 * data/data.json on every request, so EditData changes what the next request returns without
 * restarting it. Project cards sit under the list container as children named ObjectProject~
 * followed by the project name. Helpers such as OpenProject chain sign-in, download and opening,
 * so a test can start from a project's detail page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The App scene's jobs (1–23 of JOBS.md), then its rules and error paths.</summary>
public class AppSceneTests : AppSession
{
    /// <summary>
    /// List ends in a slash so that On can append a card name to it; CardNames trims the slash to
    /// find the container object itself.
    /// </summary>
    const string Garden = "Green Garden House", List = "Canvas/PageListProyek/PanelContent/mask/Container/";

    /// <summary>
    /// The toast reads back in upper case: ShowToast("error", "Wrong password") in the toast test
    /// reads "WRONG PASSWORD".
    /// </summary>
    static string Toast => Print("ToastManager.textMsg.text");

    /// <summary>
    /// Looked up on each access, so it follows whichever manager the scene currently holds.
    /// </summary>
    static DatabaseSqlLiteManager Db => Object.FindObjectOfType<DatabaseSqlLiteManager>();

    /// <summary>
    /// Keeps active children whose names start with the 14-character prefix "ObjectProject~" and
    /// cuts that prefix off, so "ObjectProject~Sunset Villa" gives "Sunset Villa". Results come in
    /// child order, which the list test reads as newest first; inactive cards are left out.
    /// </summary>
    static string[] CardNames() => GameObject.Find(List.TrimEnd('/')).transform.Cast<Transform>()
        .Where(t => t.name.StartsWith("ObjectProject~") && t.gameObject.activeSelf).Select(t => t.name.Substring(14)).ToArray();

    /// <summary>
    /// The id shown on the project's card, passed as the argument of the ListProjectManager
    /// commands.
    /// </summary>
    static string Id(string project) => Card(project + "/IdProject");

    /// <summary>The scene path of a part of a project's card.</summary>
    static string On(string project, string part) => List + "ObjectProject~" + project + "/" + part;

    /// <summary>
    /// Folders are named from the free flag and the name: ProjectFolder("Sunset Villa", "0") is
    /// persistent/0~project~Sunset Villa under the session folder, while the default flag "1" fits
    /// the Garden project.
    /// </summary>
    string ProjectFolder(string name, string isFree = "1") => Path.Combine(folder, "persistent", isFree + "~project~" + name);

    /// <summary>Changes the API stand-in's data; it reads the file again on each request.</summary>
    void EditData(Action<JsonObject> edit)
    {
        string path = Path.Combine(folder, "data", "data.json");
        JsonObject data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        // The whole file is written back after the edit, so only later requests see the change;
        // projects already stored by the app keep their old data, as the list test shows.
        edit(data);
        File.WriteAllText(path, data.ToJsonString());
    }

    /// <summary>Signs in, downloads a project and opens its detail page from the list.</summary>
    static void OpenProject(string name)
    {
        DownloadProject(name);
        // For a project that is already downloaded, the list's DownloadProject leads to the detail
        // page instead of fetching it again; the detail-page test checks that page.
        Run("ListProjectManager.DownloadProject " + Id(name));
    }

    // 1
    [Fact]
    public void Start_OpensSignIn_ThenHomeForStoredUser_ThenDetailAfterScene360()
    {
        // A first start with no stored user opens the sign-in page.
        Assert.True(Shown("Canvas/PageSignIn"));
        Assert.False(Shown("Canvas/PageHome"));

        DownloadProject(Garden);
        // The next start, as start.sh makes it, runs the API stand-in again on the same data.
        server.Dispose();
        // The new server takes the old one's port so the restarted app's requests still reach it,
        // and it reads the same data folder, so the project downloaded above is still known to it.
        using var restarted = new ApiServer.Server(server.Port, Path.Combine(folder, "data"));
        restarted.Start();
        // Starting again over the same persistent data finds the stored user, so the app goes
        // straight to the home page.
        Host.Start(false);
        Assert.True(Shown("Canvas/PageHome"));
        Assert.Equal("LOGIN SUCCESS", Toast);
        Assert.Equal("3", Print("PageHomeManager.listSlider.Count")); // the stored token still counts

        Run("HelperManager.ChangeMenu PageListProyek");
        Run("ListProjectManager.DownloadProject " + Id(Garden));
        Run("LoadSceneManager.LoadScene Scene360");
        Assert.Equal("Scene360", EngineHost.CurrentScene);
        // Coming back from Scene360 must reopen the detail page of the project opened before
        // leaving, not the home page.
        Run("LoadSceneManager.LoadSceneFrom360 App");
        Assert.True(Shown("Canvas/PageDetailProyek"));
        Assert.Equal(Garden, Print("DetailProjectManager.textName.text"));
    }

    // 2
    [Fact]
    public void SignIn_StoresUserAndOpensHome()
    {
        SignIn();
        Assert.True(Shown("Canvas/PageHome"));
        Assert.False(Shown("Canvas/PageSignIn"));
        Assert.Equal("LOGIN SUCCESS", Toast);
        Assert.Equal("Andi Wijaya", Print("DatabaseSqlLiteManager.currentUser.name"));
        // Single throws unless exactly one user row is stored, so this also checks that sign-in
        // stores no duplicate.
        Assert.Equal("andi", Db.ds.GetUser().Single().user);
        // The password field is emptied once sign-in succeeds.
        Assert.Equal("", Print("LoginManager.inputPassword.text"));
    }

    // 3
    [Fact]
    public void GuestMode_SettingsRefused()
    {
        SignIn();
        // Drops the current user while staying on the home page, which puts the app in guest mode.
        Run("LoginManager.SetUserNull");
        Run("HelperManager.ChangeMenu PageSettings");
        Assert.Equal("NOT AVAILABLE IN GUEST MODE", Toast);
        Assert.False(Shown("Canvas/PageSettings"));
        Assert.True(Shown("Canvas/PageHome"));
    }

    // 4
    [Fact]
    public void ForgotPassword_ConfirmsEmail()
    {
        Run("HelperManager.ChangeMenu PageForgotPassword");
        Run("type Canvas/PageForgotPassword/InputEmail andi@studio.example");
        Run("ForgotPasswordManager.ForgotPassword");
        // The whole message is upper-cased, including the typed address.
        Assert.Equal("SUCCESS PLEASE CHECK YOUR EMAIL : ANDI@STUDIO.EXAMPLE", Toast);
    }

    // 5
    [Fact]
    public void SignOut_ClearsUserAndProjects()
    {
        DownloadProject(Garden);
        Assert.True(Directory.Exists(ProjectFolder(Garden)));

        // Logging out must clear the current user, every project row and the project folders on
        // disk, as the checks below show.
        Run("LogoutManager.Logout");
        Assert.Equal("LOGOUT SUCCESS", Toast);
        Assert.True(Shown("Canvas/PageSignIn"));
        Assert.Equal("", Print("DatabaseSqlLiteManager.currentUser"));
        Assert.Empty(Db.GetProject());
        Assert.False(Directory.Exists(ProjectFolder(Garden)));
    }

    // 6
    [Fact]
    public void PageSwitching_AndBackKey()
    {
        // On the sign-in page the back key asks whether to quit.
        Run("key escape");
        Assert.True(Shown("Canvas/PanelWarningQuit"));
        GameObject.Find("Canvas/PanelWarningQuit").SetActive(false); // its No button

        // The page name is given in lower case here; the menu change must still find
        // PageForgotPassword.
        Run("HelperManager.ChangeMenu pageforgotpassword");
        Assert.True(Shown("Canvas/PageForgotPassword"));
        Assert.False(Shown("Canvas/PageSignIn"));
        Run("key escape");
        Assert.True(Shown("Canvas/PanelWarningQuit"));
        GameObject.Find("Canvas/PanelWarningQuit").SetActive(false);

        Run("HelperManager.ChangeMenu PageSignIn");
        SignIn();
        Run("HelperManager.ChangeMenuFromScript PageListProyek");
        Assert.Contains(Garden, CardNames());
        // From the project list the back key returns to the home page instead of asking whether to
        // quit.
        Run("key escape");
        Assert.True(Shown("Canvas/PageHome"));
        Assert.False(Shown("Canvas/PageListProyek"));
        Assert.False(Shown("Canvas/PanelWarningQuit"));
    }

    // 7
    [Fact]
    public void ProjectList_DownloadsOnce_ThenShowsStoredList()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        // The first visit fetches the list from the server and stores three projects.
        Assert.Equal("PROJECTS LIST DOWNLOADED", Toast);
        Assert.Equal(3, Db.GetProject().Count());
        Assert.Equal(new[] { "Sunset Villa", "Blue Ocean Apartment", Garden }, CardNames()); // newest first
        Assert.True(File.Exists(Path.Combine(ProjectFolder(Garden), "p1_cover.jpg")));
        // Sunset Villa has the free flag 0, so its thumbnail is saved under a 0~project~ folder.
        Assert.True(File.Exists(Path.Combine(ProjectFolder("Sunset Villa", "0"), "p3_cover_thumb.jpg")));
        // The sprite's name is the saved file's name: Texture2D.Load in the engine stubs names the
        // texture after the file, and Sprite.Create copies that name.
        Assert.Equal("p1_cover_thumb.jpg", GameObject.Find(On(Garden, "Mask/Thumb")).GetComponent<Image>().sprite.name);

        Run("key escape");
        EditData(d => d["projects"] = new JsonArray()); // a later visit does not ask the server
        Run("HelperManager.ChangeMenu PageListProyek");
        Assert.Equal(new[] { "Sunset Villa", "Blue Ocean Apartment", Garden }, CardNames());

        // On a card that is not downloaded, HideTitle swaps the title for the download button and
        // ShowTitle swaps them back.
        Run("ListProjectManager.HideTitle " + Card(Garden));
        Assert.False(Shown(On(Garden, "Description/Title")));
        Assert.True(Shown(On(Garden, "Description/ButtonDownload")));
        Run("ListProjectManager.ShowTitle " + Card(Garden));
        Assert.True(Shown(On(Garden, "Description/Title")));
        Assert.False(Shown(On(Garden, "Description/ButtonDownload")));

        // The VR tutorial page opens from the list page.
        Run("ListProjectManager.ShowPageTutVr");
        Assert.True(Shown("Canvas/PageTutVr"));
    }

    // 8
    [Fact]
    public void Sync_FetchesNewProjects_ThenReportsSuccess()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        EditData(d =>
        {
            // A copy of the third project with a new id and name stands for a project added on the
            // server.
            JsonNode copy = d["projects"][2].DeepClone();
            copy["id"] = "4";
            copy["name"] = "Sunset Villa Two";
            d["projects"].AsArray().Add(copy);
        });

        // The first sync after the change finds a new project and reports a download.
        Run("ListProjectManager.LoadMoreProject");
        Assert.Equal("PROJECTS LIST DOWNLOADED", Toast);
        Assert.Contains("Sunset Villa Two", CardNames());
        Assert.Equal(4, Db.GetProject().Count());

        // A second sync with nothing new only reports success and adds no duplicate row or card:
        // both stay at 4.
        Run("ListProjectManager.LoadMoreProject");
        Assert.Equal("SYNC SUCCESS", Toast);
        Assert.Equal(4, Db.GetProject().Count());
        Assert.Equal(4, CardNames().Length);
    }

    // 9
    [Fact]
    public void DownloadProject_SavesContentAndShowsDetailButton()
    {
        DownloadProject(Garden);
        Assert.Equal("PROJECT DOWNLOADED", Toast);
        Assert.True(File.Exists(Path.Combine(ProjectFolder(Garden), "layout", "p1_layout.jpg")));
        // Every 360 picture of the Garden project is saved: 10 files in its 360 folder.
        Assert.Equal(10, Directory.GetFiles(Path.Combine(ProjectFolder(Garden), "360")).Length);
        ProjectDB row = Db.GetProjectWithSpesificId("1");
        // The download flag is stored as the string "1", not as a number.
        Assert.Equal("1", row.is_download);
        Assert.Contains("Living Room", row.json_360);
        Assert.Contains("p1_layout.jpg", row.json_layout);
        Assert.True(Shown(On(Garden, "Description/ContButtonDetail")));
        Assert.False(Shown(On(Garden, "Description/ButtonDownload")));

        // An update cancelled with No leaves the next download's toast as it is.
        Run("ListProjectManager.ShowPanelWarningUpdate " + Id(Garden));
        Run("ListProjectManager.HidePanelWarning");
        Run("ListProjectManager.DownloadProject " + Id("Blue Ocean Apartment"));
        Assert.Equal("PROJECT DOWNLOADED", Toast);
    }

    // 10
    [Fact]
    public void OpenDownloadedProject_ShowsDetail()
    {
        // Quotes inside the client name must survive storage and display unchanged.
        EditData(d => d["projects"][0]["client_name"] = "Budi \"Pak Bud\" Santoso");
        OpenProject(Garden);
        Assert.True(Shown("Canvas/PageDetailProyek"));
        Assert.False(Shown("Canvas/PageListProyek"));
        Assert.Equal(Garden, Print("DetailProjectManager.textName.text"));
        Assert.Equal("Budi \"Pak Bud\" Santoso", Print("DetailProjectManager.textClient.text"));
        // The description's two paragraphs come through joined by a newline.
        Assert.Equal("A bright family house with a garden view from every room.\nOpen living room and a modern kitchen with warm lights at night.", Print("DetailProjectManager.textDescription.text"));
        Assert.Equal("p1_cover.jpg", Print("DetailProjectManager.imageCover.sprite.name"));
    }

    // 11
    [Fact]
    public void UpdateProject_FetchesFilesAgain()
    {
        DownloadProject(Garden);
        string layout = Path.Combine(ProjectFolder(Garden), "layout", "p1_layout.jpg");
        // Deleting a downloaded file shows that the update fetches the project's files again.
        File.Delete(layout);

        Run("ListProjectManager.ShowPanelWarningUpdate " + Id(Garden));
        Assert.True(Shown("Canvas/PanelWarning"));
        // The warning panel's title is set for an update; the delete path shares the same panel.
        Assert.Equal("Are you sure to update\nthis project?", Print("ListProjectManager.textTitleWarning.text"));
        Run("ListProjectManager.ActionFromPanelWarning");
        Assert.Equal("PROJECT UPDATED", Toast);
        Assert.False(Shown("Canvas/PanelWarning"));
        Assert.True(File.Exists(layout));
        Assert.Equal(10, Directory.GetFiles(Path.Combine(ProjectFolder(Garden), "360")).Length);
        // An update keeps the project marked as downloaded.
        Assert.Equal("1", Db.GetProjectWithSpesificId("1").is_download);
    }

    // 12
    [Fact]
    public void RemoveProjectContent_DeletesFoldersAndShowsDownloadButton()
    {
        DownloadProject(Garden);
        Run("ListProjectManager.ShowPanelWarningDelete " + Id(Garden));
        Run("ListProjectManager.ActionFromPanelWarning");
        Assert.Equal("PROJECT REMOVED", Toast);
        // Removal deletes the 360 and layout folders but keeps the cover in the project folder, so
        // the card can still show it.
        Assert.False(Directory.Exists(Path.Combine(ProjectFolder(Garden), "360")));
        Assert.False(Directory.Exists(Path.Combine(ProjectFolder(Garden), "layout")));
        Assert.True(File.Exists(Path.Combine(ProjectFolder(Garden), "p1_cover.jpg")));
        Assert.True(Shown(On(Garden, "Description/ButtonDownload")));
        Assert.False(Shown(On(Garden, "Description/ContButtonDetail")));
        ProjectDB row = Db.GetProjectWithSpesificId("1");
        Assert.Equal("0", row.is_download);
        // The stored 360 data is emptied along with the flag going back to "0".
        Assert.Equal("", row.json_360);
    }

    // 13
    [Fact]
    public void Gallery_ListsPicturesAndOpensOne()
    {
        OpenProject(Garden);
        Run("HelperManager.ChangeMenu PageGallery2D");
        // Gallery items are named ObjectGallery~ followed by the picture's id; the Garden project
        // has ids 101 to 103.
        Assert.Equal("Kitchen island with pendant lights", GameObject.Find("Canvas/PageGallery2D/Container/ObjectGallery~102/Caption").GetComponent<Text>().text);
        Assert.True(Shown("Canvas/PageGallery2D/Container/ObjectGallery~103"));
        Assert.Equal("p1_gallery_1_thumb.jpg", GameObject.Find("Canvas/PageGallery2D/Container/ObjectGallery~101/Thumb").GetComponent<Image>().sprite.name);

        // ShowImage takes the item's scene path and shows the full picture, p1_gallery_2.jpg,
        // rather than the thumbnail.
        Run("Gallery2DManager.ShowImage Canvas/PageGallery2D/Container/ObjectGallery~102");
        Assert.True(Shown("Canvas/PopUpImage2D"));
        Assert.Equal("p1_gallery_2.jpg", Print("Gallery2DManager.popUpImage.sprite.name"));
        Run("HelperManager.ClosePopUpImage");
        Assert.False(Shown("Canvas/PopUpImage2D"));
    }

    // 14
    [Fact]
    public void HomeSlider_ShowsProjectsInTurn()
    {
        // The about page is opened while the slider's request, sent on the home page's first frame, is pending.
        Run("type Canvas/PageSignIn/InputUsername andi");
        // Login is called directly, not through Run, and frames are then stepped by hand, so the
        // about page can be opened while the slider's request is still pending.
        Run("type Canvas/PageSignIn/InputPassword andi123");
        Object.FindObjectOfType<LoginManager>().Login();
        while (!Shown("Canvas/PageHome")) EngineHost.Step();
        // One more frame, the home page's first, which sends the slider's request.
        EngineHost.Step();
        Run("HelperManager.ChangeMenu PageAboutUs");
        Assert.StartsWith("Teras Interior Studio", Print("PageAboutUsManager.textAboutUs.text"));
        // Back on the home page, the slider must have been filled by the request sent earlier.
        Run("HelperManager.ChangeMenu PageHome");

        Assert.Equal("3", Print("PageHomeManager.listSlider.Count"));
        Assert.Equal("Sunset Villa", GameObject.Find("Canvas/PageHome/Slider/ObjectSlider~3/Name").GetComponent<Text>().text);
        // Single throws unless exactly one of the three slides is visible.
        int Current() => Enumerable.Range(1, 3).Single(i => Shown("Canvas/PageHome/Slider/ObjectSlider~" + i));
        int first = Current();
        Run("wait 3");
        // After 3 seconds the slider moves on by one and wraps: from slide 3 the next is 3 % 3 + 1
        // = 1, from slide 1 it is 2.
        Assert.Equal(first % 3 + 1, Current());
    }

    // 15, 16
    [Theory]
    [InlineData("PageAboutUs", "PageAboutUsManager.textAboutUs.text", "Teras Interior Studio\nWe design homes, offices and villas and show them to our clients as 360 degree pictures.\n2015")]
    [InlineData("PageContactUs", "PageContactUsManager.textContactUs.text", "+62 21 555 0101\nhello@studio.example\nJalan Melati 12, Jakarta")]
    public void InfoPages_ShowServerEntries(string page, string text, string expected)
    {
        SignIn();
        Run("HelperManager.ChangeMenu " + page);
        Assert.True(Shown("Canvas/" + page));
        Assert.Equal(expected, Print(text));
        // The loading panel is hidden once the page's entries have arrived.
        Assert.False(Shown("Canvas/LoadingPanel"));
    }

    // 17
    [Fact]
    public void News_ListsArticles()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageNews");
        Assert.Equal("Sunset Villa is finished", GameObject.Find("Canvas/PageNews/Container/ObjectNews~1/Title").GetComponent<Text>().text);
        // News items are numbered ObjectNews~1, ObjectNews~2 in the order the server gives them.
        Assert.Equal("1 June 2019", GameObject.Find("Canvas/PageNews/Container/ObjectNews~2/Date").GetComponent<Text>().text);
        Assert.Equal("news_2.jpg", GameObject.Find("Canvas/PageNews/Container/ObjectNews~2/Picture").GetComponent<Image>().sprite.name);
    }

    // 18
    [Fact]
    public void ChangePassword_NewOneWorks_WrongOldChangesNothing()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageSettings");
        Run("type Canvas/PageSettings/InputOldPassword nope");
        Run("type Canvas/PageSettings/InputNewPassword fresh789");
        Run("PageSettingManager.UpdatePassword");
        // A wrong old password changes nothing and leaves the typed fields as they were.
        Assert.NotEqual("PASSWORD UPDATED", Toast);
        Assert.Equal("nope", Print("PageSettingManager.inputOldPassword.text"));

        // Only the old password is typed again; the new field still holds the value typed before.
        Run("type Canvas/PageSettings/InputOldPassword andi123");
        Run("PageSettingManager.UpdatePassword");
        Assert.Equal("PASSWORD UPDATED", Toast);
        // After a successful change the new-password field is emptied.
        Assert.Equal("", Print("PageSettingManager.inputNewPassword.text"));

        Run("LogoutManager.Logout");
        // Signing in again proves the server took the change: the old password is now refused and
        // the new one accepted.
        SignIn("andi", "andi123");
        Assert.Equal("WRONG PASSWORD", Toast);
        SignIn("andi", "fresh789");
        Assert.True(Shown("Canvas/PageHome"));
    }

    // 19
    [Fact]
    public void SampleImageDownload_SavesPicture()
    {
        // Downloads the sample 360 picture to picture.jpg in the persistent folder; the bytes must
        // equal the server's file.
        Run("DownloadManager.StartDownloadFileImage360");
        string picture = Path.Combine(folder, "persistent", "picture.jpg");
        Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "data", "Kunkun", "Sample360Image", "TheGreenGarden_LivingRoom.jpg")), File.ReadAllBytes(picture));
        Assert.Equal("Download\n path : " + picture, Print("DownloadManager.textInfo.text"));
        Assert.False(Shown("Canvas/LoadingPanel"));

        // The server no longer has the picture: the saved one stays and the error is shown.
        byte[] saved = File.ReadAllBytes(picture);
        // Without the file the test server answers 404, which the WWW stub turns into the error
        // "404 Not Found", shown as "error : 404 Not Found".
        File.Delete(Path.Combine(folder, "data", "Kunkun", "Sample360Image", "TheGreenGarden_LivingRoom.jpg"));
        Run("DownloadManager.StartDownloadFileImage360");
        // A failed download must not overwrite the picture saved before.
        Assert.Equal(saved, File.ReadAllBytes(picture));
        Assert.Equal("error : 404 Not Found", Print("DownloadManager.textInfo.text"));
        Assert.False(Shown("Canvas/LoadingPanel"));
    }

    // 20
    [Fact]
    public void Toast_SlidesInAndBackOut()
    {
        // The first argument is the toast's kind, the second its message.
        Object.FindObjectOfType<ToastManager>().ShowToast("error", "Wrong password");
        Assert.Equal("WRONG PASSWORD", Toast);
        Run("wait 1.2");
        // By 1.2 seconds the toast has slid into place at y 0.
        Assert.Equal("0", Print("ToastManager.goToast.transform.position.y"));
        Run("wait 2");
        // 2 seconds later, 3.2 in all, it is back out at y -100.
        Assert.Equal("-100", Print("ToastManager.goToast.transform.position.y"));
    }

    // 21
    [Fact]
    public void Orientation_PortraitAndLocked()
    {
        // Landscape and autorotation are set first, so the checks below show that starting the app
        // changes them.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Screen.autorotateToPortrait = true;
        Host.Start(false);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        // Every autorotation direction must be off, so the screen stays in portrait.
        Assert.False(Screen.autorotateToPortrait || Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight || Screen.autorotateToPortraitUpsideDown);
    }

    // 22
    [Fact]
    public void DemoInput_SetTextThroughMobileInput()
    {
        // Run returns the command's output, which names the object and the text set on it.
        Assert.Contains("Canvas/DemoInput: Text by script", Run("Demo.SetText"));
    }

    // 23
    [Fact]
    public void Blur_RunsEachFrame()
    {
        // A few frames so the blur has run at least once.
        Run("wait 0.1");
        var blur = Object.FindObjectOfType<SuperBlur.SuperBlur>();
        // The background is a render texture cut down from the screen by the downsample shift:
        // with the 1080-wide screen the stubs default to and a downsample of 2, 1080 >> 2 = 270.
        var background = (RenderTexture)blur.UIMaterial.GetTexture(SuperBlur.Uniforms._BackgroundTexture);
        Assert.Equal(Screen.width >> blur.downsample, background.width);
        // In the engine stubs, Blit with a material binds the source to the material's main
        // texture, so this proves the background was blitted through blurMaterial.
        Assert.Same(background, blur.blurMaterial.mainTexture);

        OpenProject(Garden);
        Run("LoadSceneManager.LoadScene Scene360");
        var fast = Object.FindObjectOfType<SuperBlur.SuperBlurFast>();
        // The fast blur in Scene360 sizes its texture the same way, from the screen height.
        Assert.Equal(Screen.height >> fast.downsample, fast.blurMaterial.mainTexture.height);
        // The main camera must not be left rendering into a texture.
        Assert.Null(Camera.main.targetTexture);
        // Switching to UI mode at run time must hand the blurred texture to the UI material within
        // a few frames.
        fast.renderMode = SuperBlur.RenderMode.UI;
        Run("wait 0.1");
        Assert.Same(fast.blurMaterial.mainTexture, fast.UIMaterial.GetTexture(SuperBlur.Uniforms._BackgroundTexture));
    }

    // Rules and error paths

    [Theory]
    [InlineData("andi", "wrong", "WRONG PASSWORD")]
    [InlineData("budi", "andi123", "USER NOT FOUND")]
    public void SignIn_Refused(string user, string password, string toast)
    {
        // A refused sign-in stores no user and stays on the sign-in page.
        SignIn(user, password);
        Assert.Equal(toast, Toast);
        Assert.True(Shown("Canvas/PageSignIn"));
        Assert.Empty(Db.ds.GetUser());
    }

    [Fact]
    public async Task TokenUsedOnOtherDevice_ClearsLocalData()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        using (var client = new HttpClient())
        {
            // Signing in as the same user straight against the server, as another device would,
            // makes the token the app holds stale.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "andi", ["password"] = "andi123" });
            Assert.True((await client.PostAsync(server.BaseUrl + "/api/login", form)).IsSuccessStatusCode);
        }

        // The next request with the stale token must clear the user, the projects and their
        // folders and return to sign-in.
        Run("ListProjectManager.LoadMoreProject");
        Assert.Equal("ACCOUNT USED ON OTHER DEVICES", Toast);
        Assert.True(Shown("Canvas/PageSignIn"));
        Assert.Equal("", Print("DatabaseSqlLiteManager.currentUser"));
        Assert.Empty(Db.ds.GetUser());
        Assert.Empty(Db.GetProject());
        Assert.False(Directory.Exists(ProjectFolder(Garden)));
    }

    [Fact]
    public void EmptyNewsAndEmptyGallery_ShowTheirMessages()
    {
        // With no news on the server the page shows its empty message and still ends the loading.
        EditData(d => d["news"] = new JsonArray());
        Run("HelperManager.ChangeMenu PageNews");
        Assert.Equal("NEWS IS EMPTY", Toast);
        Assert.False(Shown("Canvas/LoadingPanel"));

        // This project has no gallery entries in the test data, so no gallery item may be created.
        OpenProject("Blue Ocean Apartment");
        Run("HelperManager.ChangeMenu PageGallery2D");
        Assert.Equal("NO GALLERY FOR THIS PROJECT", Toast);
        Assert.DoesNotContain(GameObject.Find("Canvas/PageGallery2D/Container").transform.Cast<Transform>(), t => t.name.StartsWith("ObjectGallery~"));
    }

    [Fact]
    public void PictureThatCannotBeSaved_EndsTheLoading()
    {
        // A picture field left empty on the server names the project's folder itself as the file.
        EditData(d =>
        {
            // Index 1 is Blue Ocean Apartment: with an empty thumbnail its card is left out of the
            // list while the list still loads.
            d["projects"][1]["imagethumb"] = "";
            // An empty 360 thumbnail in the Garden project makes its download fail with the
            // connection message and leaves it marked "0".
            d["projects"][0]["list_360"][1]["list_image"][1]["thumbnail"] = "";
        });
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        Assert.False(Shown("Canvas/LoadingPanel"));
        Assert.Equal("PROJECTS LIST DOWNLOADED", Toast);
        Assert.Equal(new[] { "Sunset Villa", Garden }, CardNames());

        Run("ListProjectManager.DownloadProject " + Id(Garden));
        Assert.False(Shown("Canvas/LoadingPanel"));
        Assert.Equal("CONNECTION LOST, PLEASE TRY AGAIN", Toast);
        Assert.Equal("0", Db.GetProjectWithSpesificId("1").is_download);

        Run("ListProjectManager.DownloadProject " + Id("Sunset Villa"));
        // Index 2 is Sunset Villa: after it is downloaded, an empty thumbnail makes the update
        // fail the same way and must still end the loading.
        EditData(d => d["projects"][2]["imagethumb"] = "");
        Run("ListProjectManager.ShowPanelWarningUpdate " + Id("Sunset Villa"));
        Run("ListProjectManager.ActionFromPanelWarning");
        Assert.False(Shown("Canvas/LoadingPanel"));
        Assert.Equal("CONNECTION LOST, PLEASE TRY AGAIN", Toast);
    }

    [Fact]
    public void Sync_RemovesProjectDroppedByServer()
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        Assert.True(Directory.Exists(ProjectFolder("Sunset Villa", "0")));
        // Index 2 is Sunset Villa, id 3; a sync must drop its row and its folder.
        EditData(d => d["projects"].AsArray().RemoveAt(2));

        Run("ListProjectManager.LoadMoreProject");
        Assert.Equal("SYNC SUCCESS", Toast);
        Assert.Null(Db.GetProjectWithSpesificId("3"));
        Assert.False(Directory.Exists(ProjectFolder("Sunset Villa", "0")));
        Assert.Equal(new[] { "Blue Ocean Apartment", Garden }, CardNames());
    }

    [Fact]
    public void ToastRaisedWhileOneShows_IsDropped()
    {
        Run("type Canvas/PageSignIn/InputUsername andi");
        // The first toast is still showing when Login raises its own, so that one is dropped and
        // the text stays FIRST.
        Object.FindObjectOfType<ToastManager>().ShowToast("succes", "First");
        Run("LoginManager.Login");
        Assert.Equal("FIRST", Toast);

        // Once the first toast has gone, a new one shows again.
        SignIn("andi", "wrong");
        Assert.Equal("WRONG PASSWORD", Toast);
    }

    [Fact]
    public void BackKey_IgnoredWhileLoading()
    {
        Run("type Canvas/PageSignIn/InputUsername andi");
        // The key is pressed just before Login, so it arrives while the loading is in progress and
        // the quit warning must not open.
        EngineHost.PressKey(KeyCode.Escape);
        Run("LoginManager.Login");
        Assert.False(Shown("Canvas/PanelWarningQuit"));

        Run("type Canvas/PageSignIn/InputPassword andi123");
        Run("LoginManager.Login");
        Run("HelperManager.ChangeMenu PageListProyek");
        // On the list page the back key would go home, but during the sync's loading it must be
        // ignored.
        EngineHost.PressKey(KeyCode.Escape);
        Run("ListProjectManager.LoadMoreProject");
        Assert.True(Shown("Canvas/PageListProyek"));
        Assert.False(Shown("Canvas/PageHome"));
    }
}
