// The scenes, built in code as the Unity editor's scene files would hold them: the objects the
// scripts look up, with every public field wired.
using System.Collections.Generic;
using System.Linq;
using Mopsicus.Plugins.MobileInput;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These names are the ones passed to LoadScene: App by Host.Start, and Scene360 as the
    /// sceneName held by the HelperScene loader.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("App", BuildApp);
        EngineHost.RegisterScene("Scene360", Build360);
        EngineHost.RegisterScene("HelperScene", BuildHelper);
    }

    /// <summary>
    /// Every object gets a RectTransform, which is why transforms are cast to RectTransform below.
    /// Parenting keeps local values, so x, y and z are relative to the parent. An inactive node
    /// takes all of its descendants out of activeInHierarchy, and so out of Host's snapshots and
    /// GameObject.Find.
    /// </summary>
    static GameObject Node(string name, GameObject parent, bool active = true, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component lives on a new child named name, not on parent itself. For example,
    /// Add&lt;Image&gt;(card, "Thumb") makes card/Thumb carrying an Image.
    /// </summary>
    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component => Node(name, parent, active).AddComponent<T>();

    static Text Label(GameObject parent, string name, string text = "")
    {
        Text label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A one-pixel sprite whose texture carries the given name.
    /// </summary>
    static Sprite Icon(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.zero);

    /// <summary>
    /// Tagged MainCamera so that Unity's Camera.main can find it.
    /// </summary>
    static GameObject MainCamera(GameObject parent)
    {
        GameObject camera = Node("Main Camera", parent);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return camera;
    }

    static void BuildApp()
    {
        // The camera is a root object outside the Canvas, so its path is just Main Camera.
        GameObject camera = MainCamera(null);
        var blur = camera.AddComponent<SuperBlur.SuperBlur>();
        blur.renderMode = SuperBlur.RenderMode.UI;
        blur.blurMaterial = new Material { name = "SuperBlur" };
        blur.UIMaterial = new Material { name = "SuperBlurUI" };

        GameObject canvas = Node("Canvas", null);
        GameObject managers = Node("Managers", null);
        // Ten active pages under Canvas, which Host reaches as Canvas/PageSignIn and so on; the
        // same set goes to helper.listPage at the end.
        var pages = new[] { "PageSignIn", "PageForgotPassword", "PageHome", "PageListProyek", "PageDetailProyek", "PageGallery2D", "PageAboutUs", "PageContactUs", "PageNews", "PageSettings" }
            .ToDictionary(n => n, n => Node(n, canvas));
        // These three start hidden, so they appear in a command's diff only once something turns
        // them on.
        GameObject loading = Node("LoadingPanel", canvas, false);
        GameObject warningQuit = Node("PanelWarningQuit", canvas, false);
        GameObject popUp = Node("PopUpImage2D", canvas, false);

        var toast = managers.AddComponent<ToastManager>();
        // The toast starts at y -100, the same spot as ToastOrigin, while ToastDestination sits
        // 150 higher at 50.
        toast.goToast = Node("Toast", canvas, true, 0f, -100f);
        toast.bgToast = Add<Image>(toast.goToast, "Background");
        toast.textMsg = Label(toast.goToast, "TextMsg");
        toast.originalPosition = Node("ToastOrigin", canvas, true, 0f, -100f).transform;
        toast.destinationPosition = Node("ToastDestination", canvas, true, 0f, 50f).transform;

        var helper = managers.AddComponent<HelperManager>();
        // All the managers share one object, and Host's Type.Method commands find each of them by
        // its type name.
        var db = managers.AddComponent<DatabaseSqlLiteManager>();
        var api = managers.AddComponent<ApiConnection>();
        var logout = managers.AddComponent<LogoutManager>();
        var download = managers.AddComponent<DownloadManager>();
        managers.AddComponent<OrientationManager>().orientation = "potrait";

        // api and logout refer to each other, and db, toast and helper are shared by several
        // managers.
        db.toastManager = toast;
        db.helperManager = helper;
        api.loadingPanel = loading;
        api.dbManager = db;
        api.textInfoLoading = Label(loading, "TextInfoLoading");
        api.textInfoPersentase = Label(loading, "TextInfoPersentase");
        api.logoutManager = logout;
        api.toastManager = toast;
        logout.toastManager = toast;
        logout.apiConnection = api;
        logout.helperManager = helper;
        logout.dbManager = db;
        download.textInfo = Label(canvas, "TextDownloadInfo");
        download.loadingPanel = loading;

        // The input fields sit under the page, so Host types into them as
        // Canvas/PageSignIn/InputUsername.
        var login = pages["PageSignIn"].AddComponent<LoginManager>();
        login.toastManager = toast;
        login.apiConnection = api;
        login.helperManager = helper;
        login.dbManager = db;
        login.inputUsername = Add<InputField>(pages["PageSignIn"], "InputUsername");
        login.inputPassword = Add<InputField>(pages["PageSignIn"], "InputPassword");
        login.pageWarningQuit = warningQuit;

        var forgot = pages["PageForgotPassword"].AddComponent<ForgotPasswordManager>();
        forgot.toastManager = toast;
        forgot.apiConnection = api;
        forgot.helperManager = helper;
        forgot.inputEmail = Add<InputField>(pages["PageForgotPassword"], "InputEmail");
        forgot.pageWarningQuit = warningQuit;

        var home = pages["PageHome"].AddComponent<PageHomeManager>();
        home.apiConnection = api;
        home.container = Node("Slider", pages["PageHome"]).transform;
        // The slide template is an inactive child of Slider, so neither it nor its Name and Cover
        // children appear in snapshots.
        home.template = Node("SlideTemplate", home.container.gameObject, false);
        Label(home.template, "Name");
        Add<Image>(home.template, "Cover");

        GameObject listPage = pages["PageListProyek"];
        var list = listPage.AddComponent<ListProjectManager>();
        GameObject panelContent = Node("PanelContent", listPage);
        // Cards go under PanelContent/mask/Container. This lower-case mask is a separate object
        // from the card's own Mask below.
        GameObject container = Node("Container", Node("mask", panelContent));
        // The card template is hidden, and its ButtonDownload and ContButtonDetail are hidden
        // inside it as well.
        GameObject card = Node("ThumbProject", panelContent, false);
        GameObject description = Node("Description", card);
        Label(description, "Title");
        Label(description, "Date");
        Label(description, "SubTitle");
        Node("ButtonDownload", description, false);
        Node("ContButtonDetail", description, false);
        Add<Image>(Node("Mask", card), "Thumb");
        // IdProject and IsDownload are text labels on the card itself, beside Description and
        // Mask.
        Label(card, "IdProject");
        Label(card, "IsDownload");
        list.toastManager = toast;
        list.apiConnection = api;
        list.helperManager = helper;
        list.dbManager = db;
        list.thumb = (RectTransform)card.transform;
        list.containerTransform = (RectTransform)container.transform;
        // The load-more button is a hidden child of the same Container that the cards go in.
        list.loadMoreRectTransform = (RectTransform)Node("ButtonLoadMore", container, false).transform;
        list.textInfo = Label(listPage, "TextInfo");
        // PanelWarning and PageTutVr hang off Canvas rather than the list page, and both start
        // hidden.
        list.panelWarning = Node("PanelWarning", canvas, false);
        list.textTitleWarning = Label(list.panelWarning, "TextTitle");
        list.pageTutVr = Node("PageTutVr", canvas, false);

        GameObject detailPage = pages["PageDetailProyek"];
        var detail = detailPage.AddComponent<DetailProjectManager>();
        detail.dbManager = db;
        detail.textName = Label(detailPage, "Name");
        detail.textClient = Label(detailPage, "Client");
        detail.textDate = Label(detailPage, "Date");
        detail.textDescription = Label(detailPage, "Description");
        detail.imageCover = Add<Image>(detailPage, "Cover");
        // This LoadSceneManager shares the App LoadingPanel with ApiConnection and
        // DownloadManager. It gets no sceneName here, unlike the HelperScene one.
        detailPage.AddComponent<LoadSceneManager>().loadingPanel = loading;

        GameObject galleryPage = pages["PageGallery2D"];
        var gallery = galleryPage.AddComponent<Gallery2DManager>();
        gallery.toastManager = toast;
        gallery.apiConnection = api;
        gallery.helperManager = helper;
        gallery.container = Node("Container", galleryPage).transform;
        gallery.template = Node("GalleryTemplate", gallery.container.gameObject, false);
        Label(gallery.template, "Caption");
        Add<Image>(gallery.template, "Thumb");
        // The pop-up Image lives under the hidden PopUpImage2D, which helper also receives below.
        gallery.popUpImage = Add<Image>(popUp, "Image");

        var about = pages["PageAboutUs"].AddComponent<PageAboutUsManager>();
        about.apiConnection = api;
        about.textAboutUs = Label(pages["PageAboutUs"], "TextAboutUs");
        var contact = pages["PageContactUs"].AddComponent<PageContactUsManager>();
        contact.apiConnection = api;
        contact.textContactUs = Label(pages["PageContactUs"], "TextContactUs");

        var news = pages["PageNews"].AddComponent<PageNewsManager>();
        news.apiConnection = api;
        news.container = Node("Container", pages["PageNews"]).transform;
        news.template = Node("NewsTemplate", news.container.gameObject, false);
        Label(news.template, "Title");
        Label(news.template, "Date");
        Label(news.template, "Article");
        Add<Image>(news.template, "Picture");

        var settings = pages["PageSettings"].AddComponent<PageSettingManager>();
        settings.toastManager = toast;
        settings.apiConnection = api;
        settings.inputOldPassword = Add<InputField>(pages["PageSettings"], "InputOldPassword");
        settings.inputNewPassword = Add<InputField>(pages["PageSettings"], "InputNewPassword");

        // HelperManager receives all ten pages together with each page's manager.
        helper.listPage = pages.Values.ToList();
        helper.popUpImage2D = popUp;
        helper.dbManager = db;
        helper.lpManager = list;
        helper.dpManager = detail;
        helper.glManager = gallery;
        helper.pageHomeManager = home;
        helper.pageAboutUsManager = about;
        helper.pageContactUsManager = contact;
        helper.pageNewsManager = news;
        helper.toastManager = toast;

        // DemoInput carries InputField, MobileInput and Demo on one object, with Demo's InputText
        // pointing at that same InputField.
        GameObject demo = Node("DemoInput", canvas);
        demo.AddComponent<InputField>();
        demo.AddComponent<MobileInput>();
        demo.AddComponent<Demo>().InputText = demo.GetComponent<InputField>();
    }

    static void Build360()
    {
        // The camera sits under CameraContainer, which also gets SwipeRotation and is handed to fm
        // as containerCamera.
        GameObject cameraContainer = Node("CameraContainer", null);
        GameObject camera = MainCamera(cameraContainer);
        // Templates is inactive, so everything under it, active or not, stays out of snapshots and
        // GameObject.Find.
        GameObject templates = Node("Templates", null, false);
        GameObject managers = Node("Managers", null);
        GameObject loading = Node("LoadingPanel", null, false);
        // The camera stays at the origin, so its ray of range 1000 reaches this collider of radius
        // 500 from inside.
        Node("SphereBates", null).AddComponent<SphereCollider>().radius = 500f;

        var fm = managers.AddComponent<FloatingMenuManager>();
        var db = managers.AddComponent<DatabaseSqlLiteManager>();
        managers.AddComponent<OrientationManager>().orientation = "landscape";
        fm.dbManager = db;

        // VRToggle holds both fm's LoadSceneManager and its VRToggle; that loader keeps this
        // scene's own hidden LoadingPanel.
        GameObject vrToggleGo = Node("VRToggle", null);
        fm.loadSceneManager = vrToggleGo.AddComponent<LoadSceneManager>();
        fm.loadSceneManager.loadingPanel = loading;
        fm.vrToggle = vrToggleGo.AddComponent<VRToggle>();

        // RaycastManager is given fm and the same VRToggle that fm holds.
        var ray = camera.AddComponent<RaycastManager>();
        ray.floatingMenuManager = fm;
        ray.vrToggle = fm.vrToggle;
        ray.range = 1000f;
        fm.vrMouseController = camera.AddComponent<VrMouseController>();
        var blur = camera.AddComponent<SuperBlur.SuperBlurFast>();
        blur.blurMaterial = new Material { name = "SuperBlur" };
        blur.UIMaterial = new Material { name = "SuperBlurUI" };
        fm.circleProgress = Add<Image>(camera, "CircleProgress");
        fm.circleProgress.fillAmount = 0f;
        fm.containerCamera = cameraContainer;
        fm.swipeRotation = cameraContainer.AddComponent<SwipeRotation>();

        GameObject sphere = Node("Sphere360", null);
        fm.sphereGo = sphere;
        fm.rend = new Material { name = "Sphere" };
        fm.rendHelper = new Material { name = "SphereHelper" };
        fm.animatorSphere = sphere.AddComponent<Animator>();
        // Only the sphere's and background's animators get transition tables. BG3D gets none, and
        // only the background is given a starting state.
        fm.animatorSphere.transitions = new Dictionary<string, string> { { "FadeIn", "sphere-fadein" }, { "FadeOut", "sphere-fadeout" }, { "SetTexture", "sphere-idle" } };
        fm.animatorBackground = Add<Animator>(camera, "Background");
        fm.animatorBackground.state = "background-black-idle";
        fm.animatorBackground.transitions = new Dictionary<string, string> { { "StartRoom", "background-black-idle-transparent" }, { "FadeOut", "background-black-fadeout" } };
        fm.animatorBG3D = Add<Animator>(camera, "BG3D");
        fm.audioSource = managers.AddComponent<AudioSource>();
        fm.audioSource.volume = 0.5f;

        // HeaderFirst is a child of the camera, 200 ahead on its local z, so it moves with the
        // head.
        fm.headerFirst = Node("HeaderFirst", camera, true, 0f, 0f, 200f);
        fm.headerFirstCG = fm.headerFirst.AddComponent<CanvasGroup>();
        fm.textProject = Label(fm.headerFirst, "TextProject");
        fm.textInfo = Label(camera, "TextInfo");

        // The floating menu sits in front of and below the head, where VrMouseController locks it.
        GameObject floating = Node("FloatingMenu", null);
        var moveMenu = floating.AddComponent<MoveMenu>();
        moveMenu.floatingMenuManager = fm;
        moveMenu.head = camera.transform;
        // MenuFloating sits 60 below and 250 ahead of FloatingMenu's origin; the icons and
        // sub-menu containers are placed relative to it.
        moveMenu.menuFloating = Node("MenuFloating", floating, true, 0f, -60f, 250f);
        fm.moveMenu = moveMenu;
        fm.vrMouseController.floatingMenuManager = fm;
        fm.vrMouseController.menuGerak = floating;
        fm.vrMouseController.sphereTransform = sphere.transform;
        fm.hoverColor = new Color(1f, 0.8f, 0f);
        fm.idleColor = Color.white;
        fm.iconOff = Icon("icon-off");
        fm.iconOn = Icon("icon-on");
        fm.iconSiang = Icon("icon-day");
        fm.iconMalam = Icon("icon-night");

        GameObject menu = moveMenu.menuFloating;
        // The show-menu button hangs off FloatingMenu, not MenuFloating. At y -80 it sits 20 below
        // the menu's origin, at the same depth.
        Button(fm, floating, "btn_show_menu", 0f, -80f, 250f);
        Button(fm, menu, "btn_close_menu", 0f, 48f, 0f); // above the sub-menus' row, below the straight-ahead line of sight
        // The icons lie within VrMouseController's 15 degrees of the menu's yaw, so each can be gazed at.
        fm.textStyleMenu = Label(Button(fm, menu, "IconMenu-Style", -62.5f, 0f, 0f), "Text", "Styles");
        fm.textLayoutMenu = Label(Button(fm, menu, "IconMenu-Layout", -37.5f, 0f, 0f), "Text", "Layout");
        fm.textSettingMenu = Label(Button(fm, menu, "IconMenu-Settings", -12.5f, 0f, 0f), "Text", "Settings");
        fm.textHelperMenu = Label(Button(fm, menu, "IconMenu-Help", 12.5f, 0f, 0f), "Text", "Help");
        fm.textQuitMenu = Label(Button(fm, menu, "IconMenu-Quit", 37.5f, 0f, 0f), "Text", "Quit");
        // The day/night icon passes its own Image as iconSiangMalam, next to the iconSiang and
        // iconMalam sprites set above.
        GameObject dayNight = Button(fm, menu, "IconMenu-SiangMalam", 62.5f, 0f, 0f);
        fm.iconSiangMalam = dayNight.GetComponent<Image>();
        fm.textSiangMalam = Label(dayNight, "Text");
        fm.textInfoMenu = Label(menu, "TextInfoMenu");

        // Each sub-menu container starts hidden at y 20, between the icon row at 0 and the close
        // button at 48. All of them share that one spot.
        fm.containerStyleMenu = Node("ContainerStyleMenu", menu, false, 0f, 20f, 0f);
        fm.containerStyleMenuMalam = Node("ContainerStyleMenuMalam", menu, false, 0f, 20f, 0f);
        // Both style boxes are named BoxStyle, so fm tells them apart only by field: boxStyle or
        // boxStyleMalam.
        fm.boxStyle = Node("BoxStyle", templates);
        fm.boxStyleMalam = Node("BoxStyle", templates);
        // The style-menu template is a full Button under Templates, with an Icon holding Text and
        // a hidden Hover.
        fm.defStyleMenu = Button(fm, templates, "MenuStyleRoom", 0f, 0f, 0f);
        Label(Node("Icon", fm.defStyleMenu), "Text");
        Node("Hover", fm.defStyleMenu, false);

        fm.containerSettingsMenu = Node("ContainerSettingsMenu", menu, false, 0f, 20f, 0f);
        fm.textInfoRotateSpeed = Label(fm.containerSettingsMenu, "TextRotateSpeed");
        fm.textInfoVolume = Label(fm.containerSettingsMenu, "TextVolume");
        // The settings controls lie 30 apart, from x -60 to 60, with the simulation toggle last.
        Button(fm, fm.containerSettingsMenu, "IconMenu-RotateSpeedUp", -60f, 0f, 0f);
        Button(fm, fm.containerSettingsMenu, "IconMenu-RotateSpeedDown", -30f, 0f, 0f);
        Button(fm, fm.containerSettingsMenu, "IconMenu-VolumeUp", 0f, 0f, 0f);
        Button(fm, fm.containerSettingsMenu, "IconMenu-VolumeDown", 30f, 0f, 0f);
        GameObject simulation = Button(fm, fm.containerSettingsMenu, "IconMenu-VRSimulation", 60f, 0f, 0f);
        fm.iconSimulationVr = simulation.GetComponent<Image>();
        // The text object under the simulation toggle is named off and starts empty.
        fm.textValueSimulationVr = Label(simulation, "off");

        fm.containerLayoutMenu = Node("ContainerLayoutMenu", menu, false, 0f, 20f, 0f);
        fm.imageLayout = Add<Image>(fm.containerLayoutMenu, "ImageLayout");
        // The layout pin is also a template button; fm sees it only through its RectTransform.
        GameObject pinLayout = Button(fm, templates, "PinLayout", 0f, 0f, 0f);
        fm.pinpoinLayout = (RectTransform)pinLayout.transform;

        fm.containerQuitMenu = Node("ContainerQuitMenu", menu, false, 0f, 20f, 0f);
        // No and Yes sit 30 to either side of the quit menu's centre.
        Button(fm, fm.containerQuitMenu, "IconMenu-QuitNo", -30f, 0f, 0f);
        Button(fm, fm.containerQuitMenu, "IconMenu-QuitYes", 30f, 0f, 0f);
        fm.containerHelperMenu = Node("ContainerHelperMenu", menu, false, 0f, 20f, 0f);
        Button(fm, fm.containerHelperMenu, "btn_recenter", 0f, 0f, 0f);

        // Room pins: stored coordinates are scaled by 100, so the template's collider is sized for that.
        fm.containerPinpoin = Node("ContainerPinPoint", null);
        fm.boxPinPoin = Node("BoxPinPoin", templates);
        fm.defPinpoin = Node("PinPoin", templates);
        // Unity scales a sphere collider's radius by the transform's scale, so a radius of 15 at
        // scale 0.2 spans 3 units in the world.
        fm.defPinpoin.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        fm.defPinpoin.AddComponent<SphereCollider>().radius = 15f;
        // Unlike the menu buttons, the pin's TapObjectManager gets no btnName or
        // floatingMenuManager here.
        fm.defPinpoin.AddComponent<TapObjectManager>();
        // Label hangs under MoveTo, both hidden, and turns to face the camera through
        // LookToPlayer.
        GameObject label = Node("Label", Node("MoveTo", fm.defPinpoin, false), false);
        label.AddComponent<LookToPlayer>().player = camera.transform;
        Label(Node("Canvas", label), "Text");
        // The description text sits at PinPoin/Property/Deskripsi/Canvas/Image, beside a ShowHide
        // label reading hide; Property and Deskripsi start hidden.
        GameObject descriptionImage = Node("Image", Node("Canvas", Node("Deskripsi", Node("Property", fm.defPinpoin, false), false)));
        Label(descriptionImage, "Text");
        Label(descriptionImage, "ShowHide", "hide");
    }

    /// <summary>A gaze and touch target of the floating menu, named as ChangeMenu dispatches.</summary>
    static GameObject Button(FloatingMenuManager fm, GameObject parent, string name, float x, float y, float z)
    {
        GameObject button = Node(name, parent, true, x, y, z);
        button.AddComponent<Image>();
        button.AddComponent<SphereCollider>().radius = 10f;
        var tap = button.AddComponent<TapObjectManager>();
        tap.btnName = name;
        tap.floatingMenuManager = fm;
        return button;
    }

    /// <summary>
    /// HelperScene holds only a loader aimed at Scene360, along with that loader's hidden panel.
    /// </summary>
    static void BuildHelper()
    {
        var loader = Node("LoadSceneManager", null).AddComponent<LoadSceneManager>();
        loader.sceneName = "Scene360";
        loader.loadingPanel = Node("LoadingPanel", null, false);
    }
}
