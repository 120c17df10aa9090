/*
 * Builds and runs the in-scene menus of a panorama viewer. Start loads the project whose id is
 * stored in PlayerPrefs, parses its rooms and layouts from JSON, and instantiates one pinpoint box
 * and two style-button boxes per room, turning on the current room's boxes. Room images are read
 * from local files through WWW coroutines and put on the sphere materials: the first load goes
 * straight to rend, and later loads are staged in rendHelper and copied over after an animator
 * fade. Selectable objects get a TapObjectManager whose btnName holds names such as
 * "PinpoinClone_PinPoinMoveTo-<id>", "MenuStyleRoom-<id>" or "PinLayout-<id>", and ChangeMenu
 * dispatches on those names, so the formats built here must match the ones parsed there. Update
 * watches the background animator's state to hide or show the pinpoints and to set canPlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// FloatingMenu manager.
/// </summary>
public class FloatingMenuManager : MonoBehaviour {

    #region Show and Hide Floating Menu
    // material sphere object
    public Material rend;
    /// <summary>
    /// Staging material: later sphere loads put the new texture here first, and SetSameTexture
    /// copies it onto rend 2.5 seconds after the FadeOut trigger.
    /// </summary>
    public Material rendHelper;
    public Text textInfo;
    /// <summary>
    /// Gaze progress ring; CircleToBig fills it and CircleToSmall empties it.
    /// </summary>
    public Image circleProgress;
    public Animator animatorBackground;
    public Animator animatorBG3D;

    /// <summary>
    /// Set to true at the end of every ChangeMenu call.
    /// </summary>
    [HideInInspector]
    public bool isHover;

    /// <summary>
    /// Raised in Update once the header has faded out while the background sits in its
    /// idle-transparent state; cleared whenever the background is in any other state.
    /// </summary>
    public bool canPlay;

    /// <summary>
    /// Set to true by ChangeMenu for "btn_show_menu" and never cleared in this class.
    /// </summary>
    [HideInInspector]
    public bool isShowMenuFloating;

    /// <summary>
    /// Set to true by ChangeMenu for "btn_close_menu" and never cleared in this class.
    /// </summary>
    [HideInInspector]
    public bool isCloseMenuFloating;

    // object button that hover by sklea
    public GameObject goSelected;

    // name object button
    [HideInInspector]
    public string selectedMenu = String.Empty;
    #endregion

    public DatabaseSqlLiteManager dbManager;
    /// <summary>
    /// Loaded once in GetCurrentProject; its json_360 and json_layout strings feed list360 and
    /// listLayout.
    /// </summary>
    private ProjectDB currentProject;

    public GameObject boxPinPoin;
    public GameObject defPinpoin;
    public GameObject containerPinpoin;
    public GameObject boxStyle;
    public GameObject boxStyleMalam;
    public GameObject defStyleMenu;
    public GameObject containerStyleMenu;
    public GameObject containerStyleMenuMalam;

    public Text textStyleMenu;
    public GameObject containerSettingsMenu;
    public Text textSettingMenu;

    public GameObject containerLayoutMenu;

    public Text textLayoutMenu;

    public GameObject containerQuitMenu;

    public Text textQuitMenu;

    public GameObject containerHelperMenu;

    public Text textHelperMenu;

    /// <summary>
    /// All rooms of the project, in JSON order. The first entry becomes the starting room, so the
    /// JSON must hold at least one room.
    /// </summary>
    private List<TigaEnamPuluh> list360;
    /// <summary>
    /// One box per room, each named "BoxPinPoin-&lt;id_360&gt;"; SetActiveBox reads the id back
    /// from the part after '-'.
    /// </summary>
    private List<GameObject> listBoxPinPoin = new List<GameObject>();
    /// <summary>
    /// One box per room, in list360 order, named "BoxStyle-&lt;id_360&gt;", even for rooms with no
    /// "_siang" images.
    /// </summary>
    private List<GameObject> listBoxStyle = new List<GameObject>();
    /// <summary>
    /// One box per room, holding the "_malam" style buttons and also named
    /// "BoxStyle-&lt;id_360&gt;".
    /// </summary>
    private List<GameObject> listBoxStyleMalam = new List<GameObject>();
    /// <summary>
    /// The room on screen. Box activation, style lookups and default-image selection all compare
    /// against its id_360.
    /// </summary>
    private TigaEnamPuluh currentTigaEnamPuluh;
    /// <summary>
    /// Written by SetSphereStyle and read one second later by IEnumeratorSetSphereImageStyle. If
    /// the id is not found it keeps the previous URL.
    /// </summary>
    private string currentUrlImage360;
    /// <summary>
    /// Full style_name of the image on the sphere. ChangeSiangMalam builds the counterpart style
    /// name from it.
    /// </summary>
    private string currStyleName = String.Empty;
    public GameObject containerCamera;
    public GameObject sphereGo;
    public Animator animatorSphere;

    public Color hoverColor;
    public Color idleColor;

    public MoveMenu moveMenu;

    public Text textProject;

    public GameObject headerFirst;

    public CanvasGroup headerFirstCG;

    public VrMouseController vrMouseController;
    public SwipeRotation swipeRotation;
    public Text textInfoRotateSpeed;
    public AudioSource audioSource;

    public Text textInfoVolume;
    public Image iconSimulationVr;
    public Text textValueSimulationVr;

    public Sprite iconOff;
    public Sprite iconOn;

    public LoadSceneManager loadSceneManager;

    public VRToggle vrToggle;

    public Image imageLayout;

    private List<Layout> listLayout;

    public RectTransform pinpoinLayout;

    public Text textInfoMenu;

    /// <summary>
    /// Tracks whether the current style's name ends in "siang". It decides which style container
    /// ShowMenuStyle opens and which swap ChangeSiangMalam tries.
    /// </summary>
    private bool isSiang = false;

    public Image iconSiangMalam;
    public Text textSiangMalam;

    public Sprite iconSiang;
    public Sprite iconMalam;
    /// <summary>
    /// Counted over all rooms, not per room: one per button created by SetMenuStyleRoom or
    /// SetMenuStyleRoomMalam. ChangeMenu uses these totals to decide whether a style menu is worth
    /// opening.
    /// </summary>
    private int totalSiang = 0;
    private int totalMalam = 0;

    private void Start() {
        // The database must be loaded before GetCurrentProject queries it.
        dbManager.LoadDBAt360Scene();
        GetCurrentProject();
        // turnSpeed runs in 0.5 steps from 0 to 10, so it is shown as a percent of 10; for example
        // 5 shows "50 %".
        textInfoRotateSpeed.text = (swipeRotation.turnSpeed * 10f) + " %";
        textInfoVolume.text = Mathf.RoundToInt(audioSource.volume * 100f) + " %";
    }

    private void Update() {
        // The checks run every frame while a state is active, so HideUI and ShowUI below are
        // re-applied each frame of the fade states, not just once.
        if (animatorBackground.GetCurrentAnimatorStateInfo(0).IsName("background-black-idle-transparent")) {
            if (headerFirst.active) {
                // At 0.5 per second, the header fades from full alpha to 0 in about two seconds.
                // It is hidden and canPlay is raised only when alpha reaches exactly 0.
                headerFirstCG.alpha -= 0.5f * Time.deltaTime;
                if (headerFirstCG.alpha == 0f) {
                    headerFirst.SetActive(false);
                    canPlay = true;
                }
            }
        } else {
            canPlay = false;
        }

        if (animatorBackground.GetCurrentAnimatorStateInfo(0).IsName("background-black-fadein")) {
            HideUI();
        }

        if (animatorBackground.GetCurrentAnimatorStateInfo(0).IsName("background-black-fadeout")) {
            ShowUI();
        }
    }

    private void GetCurrentProject() {
        string idProject = PlayerPrefs.GetString("IdProject");
        // The id comes from PlayerPrefs key "IdProject", which must be set before this scene
        // loads.
        currentProject = dbManager.GetProjectWithSpesificId(idProject);
        textProject.text = currentProject.name;

        list360 = JsonConvert.DeserializeObject<List<TigaEnamPuluh>>(currentProject.json_360);
        // currentTigaEnamPuluh must be set before the sphere and the per-room builders run,
        // because they compare each room's id with it.
        currentTigaEnamPuluh = list360[0];
        listLayout = JsonConvert.DeserializeObject<List<Layout>>(currentProject.json_layout);

        // Loads the starting room's default image and sets isSiang and currStyleName before any
        // style menu is built.
        SetSphereDefaultFirst();

        foreach (TigaEnamPuluh tigaEnamPuluh in list360) {
            SetPinpoin(tigaEnamPuluh);
            SetMenuStyleRoom(tigaEnamPuluh);
            SetMenuStyleRoomMalam(tigaEnamPuluh);
        }

        if (listLayout.Count > 0) {
            // Only the first layout is used; its image and pinpoints are built once here.
            SetLayout(listLayout[0]);
        }
    }

    private static bool IsOdd(int value) {
        return (value % 2) != 0;
    }

    private void SetLayout(Layout layout) {
        // The image loads asynchronously, so the pinpoints below may appear before the sprite is
        // set.
        StartCoroutine(IEnumeratorSetLayout(layout.image_url));

        foreach (PinpoinLayout pinpoinLayout in layout.list_pinpoint) {
            RectTransform pinpoinInstantiate = Instantiate<RectTransform>(this.pinpoinLayout, this.pinpoinLayout.transform.localPosition, this.pinpoinLayout.transform.localRotation);
            pinpoinInstantiate.transform.parent = imageLayout.gameObject.transform;
            pinpoinInstantiate.name = "PinLayout-" + pinpoinLayout.id_target;
            pinpoinInstantiate.gameObject.GetComponent<TapObjectManager>().btnName = pinpoinInstantiate.name;

            // Invariant culture keeps "12.5" parsing as 12.5 on devices whose locale uses a comma
            // as the decimal separator.
            float valueX = float.Parse(pinpoinLayout.x, CultureInfo.InvariantCulture.NumberFormat);
            float valueY = float.Parse(pinpoinLayout.y, CultureInfo.InvariantCulture.NumberFormat);

            // Coordinates are anchor-relative UI units. Setting localPosition afterwards keeps x
            // and y and only forces z to 0.
            pinpoinInstantiate.anchoredPosition = new Vector2(valueX, valueY);
            pinpoinInstantiate.localPosition = new Vector3(pinpoinInstantiate.localPosition.x, pinpoinInstantiate.localPosition.y, 0f);

            pinpoinInstantiate.gameObject.SetActive(true);
        }
    }

    private IEnumerator IEnumeratorSetLayout(string urlImageLayout) {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        urlImageLayout = "file://" + urlImageLayout;

        using (WWW www = new WWW(urlImageLayout, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                // A pivot of (0,0) anchors the sprite at its bottom-left corner. Any failure is
                // only logged, and the Image keeps its previous sprite.
                imageLayout.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception e) {
                Debug.Log(e.Message + " : sampeu");
            }
        }
    }

    private void SetMenuStyleRoom(TigaEnamPuluh tiga) {
        // len counts only images whose style_name contains "_siang". It sets how wide the button
        // row is and where it starts.
        int len = 0;
        foreach (var img360 in tiga.list_image) {
            if (img360.style_name.Contains("_siang")) {
                len += 1;
            }
        }
        float spaceX = 60;
        float posX = 0;

        if (IsOdd(len) == true) {
            // Worked example: with len 3, posX = -(1) * 60 = -60, so the buttons sit at -60, 0 and
            // 60. With len 4, posX = -(2) * 60 + 30 = -90, so they sit at -90, -30, 30 and 90.
            posX = -(len / 2) * spaceX;
        } else {
            posX = -(len / 2) * spaceX + spaceX / 2;
        }

        // A box is created and listed for every room, even when len is 0, so listBoxStyle stays
        // parallel to list360.
        GameObject boxStyleInstantiate = Instantiate<GameObject>(boxStyle);
        boxStyleInstantiate.name = "BoxStyle-" + tiga.id_360;
        boxStyleInstantiate.transform.parent = containerStyleMenu.transform;
        listBoxStyle.Add(boxStyleInstantiate);

        if (len > 0) {
            // Only the starting room's box is shown; ChangeRoom switches boxes later.
            if (currentTigaEnamPuluh.id_360 == tiga.id_360) {
                boxStyleInstantiate.SetActive(true);
            } else {
                boxStyleInstantiate.SetActive(false);
            }

            foreach (var img360 in tiga.list_image) {
                if (img360.style_name.Contains("_malam")) {
                    continue;
                }
                // The button is positioned while still under containerStyleMenu and then moved
                // under the room's box.
                GameObject styleMenuInstantiate = Instantiate(defStyleMenu, defStyleMenu.transform.localPosition, new Quaternion(0f, 0f, 0f, 0f), containerStyleMenu.transform);
                styleMenuInstantiate.name = "MenuStyleRoom-" + img360.id_image;
                RectTransform styleMenuRect = styleMenuInstantiate.GetComponent<RectTransform>();
                styleMenuRect.localPosition = new Vector3(posX, 8f, 0f);
                styleMenuRect.sizeDelta = new Vector2(50f, 55f);
                styleMenuRect.localScale = new Vector3(1f, 1f, 1f);
                styleMenuInstantiate.transform.parent = boxStyleInstantiate.transform;
                styleMenuInstantiate.SetActive(true);

                // Each button sits 60 units right of the previous one, continuing from the start
                // posX worked out above.
                posX += spaceX;

                Image image2d = styleMenuInstantiate.GetComponent<Image>();
                TapObjectManager roomMenuTapObjectManager = styleMenuInstantiate.GetComponent<TapObjectManager>();
                // The name "MenuStyleRoom-<id_image>" is what ChangeMenu splits on '-' to find the
                // chosen image.
                roomMenuTapObjectManager.btnName = styleMenuInstantiate.name;
                roomMenuTapObjectManager.floatingMenuManager = this;

                // The label drops the suffix; for example "Modern_siang" shows as "Modern".
                styleMenuInstantiate.transform.Find("Icon/Text").GetComponent<Text>().text = img360.style_name.Replace("_siang", string.Empty);

                // Each thumbnail loads in its own coroutine, so buttons appear at once and get
                // their images later.
                StartCoroutine(IEnumeratorSetStyleMenuImage(image2d, img360.thumbnail_url));

                image2d = null;
                styleMenuInstantiate = null;
                // Incremented per button across every room, so after the loop over list360 it
                // holds the project-wide count.
                totalSiang += 1;
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private void SetMenuStyleRoomMalam(TigaEnamPuluh tiga) {
        // Mirrors SetMenuStyleRoom for names containing "_malam": it skips "_siang" images, strips
        // "_malam" from labels, and parents its box under containerStyleMenuMalam.
        int len = 0;
        foreach (var img360 in tiga.list_image) {
            if (img360.style_name.Contains("_malam")) {
                len += 1;
            }
        }
        float spaceX = 60;
        float posX = 0;

        if (IsOdd(len) == true) {
            posX = -(len / 2) * spaceX;
        } else {
            posX = -(len / 2) * spaceX + spaceX / 2;
        }

        GameObject boxStyleMalamInstantiate = Instantiate<GameObject>(boxStyleMalam);
        boxStyleMalamInstantiate.name = "BoxStyle-" + tiga.id_360;
        boxStyleMalamInstantiate.transform.parent = containerStyleMenuMalam.transform;
        listBoxStyleMalam.Add(boxStyleMalamInstantiate);

        if (len > 0) {
            if (currentTigaEnamPuluh.id_360 == tiga.id_360) {
                boxStyleMalamInstantiate.SetActive(true);
            } else {
                boxStyleMalamInstantiate.SetActive(false);
            }

            foreach (var img360 in tiga.list_image) {
                if (img360.style_name.Contains("_siang")) {
                    continue;
                }
                // These buttons use the same "MenuStyleRoom-<id_image>" naming, so ChangeMenu
                // handles them the same way as the other style buttons.
                GameObject styleMenuInstantiate = Instantiate(defStyleMenu, defStyleMenu.transform.localPosition, new Quaternion(0f, 0f, 0f, 0f), containerStyleMenu.transform);
                styleMenuInstantiate.name = "MenuStyleRoom-" + img360.id_image;
                RectTransform styleMenuRect = styleMenuInstantiate.GetComponent<RectTransform>();
                styleMenuRect.localPosition = new Vector3(posX, 8f, 0f);
                styleMenuRect.sizeDelta = new Vector2(50f, 55f);
                styleMenuRect.localScale = new Vector3(1f, 1f, 1f);
                styleMenuInstantiate.transform.parent = boxStyleMalamInstantiate.transform;
                styleMenuInstantiate.SetActive(true);

                posX += spaceX;

                Image image2d = styleMenuInstantiate.GetComponent<Image>();
                TapObjectManager roomMenuTapObjectManager = styleMenuInstantiate.GetComponent<TapObjectManager>();
                roomMenuTapObjectManager.btnName = styleMenuInstantiate.name;
                roomMenuTapObjectManager.floatingMenuManager = this;

                styleMenuInstantiate.transform.Find("Icon/Text").GetComponent<Text>().text = img360.style_name.Replace("_malam", string.Empty);

                StartCoroutine(IEnumeratorSetStyleMenuImage(image2d, img360.thumbnail_url));

                image2d = null;
                styleMenuInstantiate = null;
                totalMalam += 1;
                Resources.UnloadUnusedAssets();
            }
        }
    }


    /// <summary>
    /// Left and bottom go into offsetMin, and right and top are negated into offsetMax, so positive
    /// values inset every edge. For example, SetRect(t, 10, 20, 10, 20) gives offsetMin (10, 20)
    /// and offsetMax (-10, -20).
    /// </summary>
    public void SetRect(RectTransform trs, float left, float top, float right, float bottom) {
        trs.offsetMin = new Vector2(left, bottom);
        trs.offsetMax = new Vector2(-right, -top);
    }

    private void SetSphereDefaultFirst() {
        string urlImage360 = string.Empty;
        foreach (var img360 in currentTigaEnamPuluh.list_image) {
            if (img360.is_default == "1") {
                urlImage360 = img360.image_url;

                // Only the last underscore segment counts: "Modern_siang" gives "siang". A name
                // with no underscore is compared whole and falls into the else branch.
                string[] styleName = img360.style_name.Split('_');

                if (styleName[styleName.Length - 1] == "siang") {
                    isSiang = true;
                    // The toggle shows the style it would switch to, so a "siang" style gets
                    // iconMalam and the "Night" label.
                    iconSiangMalam.sprite = iconMalam;
                    textSiangMalam.text = "Night";
                    currStyleName = img360.style_name;
                } else {
                    isSiang = false;
                    iconSiangMalam.sprite = iconSiang;
                    textSiangMalam.text = "Day";
                    currStyleName = img360.style_name;
                }
                break;
            }
        }
        StartCoroutine(IEnumeratorSetSphereImageFirst(urlImage360));
    }

    /// <summary>
    /// Same selection as SetSphereDefaultFirst, but used on room changes, so the image loads
    /// through the staged fade path instead of straight onto rend.
    /// </summary>
    private void SetSphereDefault() {
        string urlImage360 = string.Empty;
        foreach (var img360 in currentTigaEnamPuluh.list_image) {
            if (img360.is_default == "1") {
                urlImage360 = img360.image_url;

                string[] styleName = img360.style_name.Split('_');

                if (styleName[styleName.Length - 1] == "siang") {
                    isSiang = true;
                    iconSiangMalam.sprite = iconMalam;
                    textSiangMalam.text = "Night";
                    currStyleName = img360.style_name;
                } else {
                    isSiang = false;
                    iconSiangMalam.sprite = iconSiang;
                    textSiangMalam.text = "Day";
                    currStyleName = img360.style_name;
                }
                break;
            }
        }
        StartCoroutine(IEnumeratorSetSphereImage(urlImage360));
    }


    private void ChangeSiangMalam() {
        string idImage = string.Empty;
        string styleName = string.Empty;

        if (isSiang) {
            // Replace changes every occurrence, so "Modern_siang" becomes "Modern_malam". The
            // counterpart must then exist in the current room with exactly that name.
            styleName = currStyleName.Replace("siang", "malam");
        } else {
            styleName = currStyleName.Replace("malam", "siang");
        }

        foreach (var img360 in currentTigaEnamPuluh.list_image) {
            if (img360.style_name == styleName) {
                idImage = img360.id_image;
                break;
            }
        }

        // State, icon and label flip only when a counterpart image exists. Otherwise a message
        // shows for two seconds and nothing changes.
        if (idImage != string.Empty) {
            if (isSiang) {
                isSiang = false;
                iconSiangMalam.sprite = iconSiang;
                textSiangMalam.text = "Day";
                currStyleName = styleName;
            } else {
                isSiang = true;
                iconSiangMalam.sprite = iconMalam;
                textSiangMalam.text = "Night";
                currStyleName = styleName;
            }
            SetSphereStyle(idImage);
        } else {
            if (isSiang) {
                ShowInfoMenu("No night style");
            } else {
                ShowInfoMenu("No day style");
            }
        }
    }

    private void SetSphereStyle(string idImage) {
        // Pinpoints are hidden right away. They come back through ShowUI once the new texture has
        // loaded.
        HideUI();

        foreach (var img360 in currentTigaEnamPuluh.list_image) {
            if (img360.id_image == idImage) {
                currentUrlImage360 = img360.image_url;
                break;
            }
        }

        // The one-second delay runs before the load starts; ChangeStyleRoom then reads
        // currentUrlImage360 as set just above.
        Invoke("ChangeStyleRoom", 1f);
    }

    private void ChangeStyleRoom() {
        StartCoroutine(IEnumeratorSetSphereImageStyle());
    }

    private void SetPinpoin(TigaEnamPuluh tiga) {
        GameObject boxPinPoinInstantiate = Instantiate<GameObject>(boxPinPoin);
        boxPinPoinInstantiate.name = "BoxPinPoin-" + tiga.id_360;
        boxPinPoinInstantiate.transform.parent = containerPinpoin.transform;
        listBoxPinPoin.Add(boxPinPoinInstantiate);

        // Unlike the style boxes, each pinpoint box is explicitly activated or deactivated here.
        if (currentTigaEnamPuluh.id_360 == tiga.id_360) {
            boxPinPoinInstantiate.SetActive(true);
        } else {
            boxPinPoinInstantiate.SetActive(false);
        }

        foreach (var pinpoin in tiga.list_pinpoint) {
            GameObject defPinpoinInstantiate = Instantiate<GameObject>(defPinpoin);
            defPinpoinInstantiate.transform.parent = boxPinPoinInstantiate.transform;
            defPinpoinInstantiate.SetActive(true);

            TapObjectManager tapObjectManager = defPinpoinInstantiate.GetComponent<TapObjectManager>();
            // A pinpoint with id_target links to another room and shows its "MoveTo" child. Any
            // other pinpoint is a description and shows its "Property" child.
            if (pinpoin.id_target != null) {
                // ChangeMenu splits this name on '-' and passes the part after it to ChangeRoom,
                // so the target id must not contain '-'.
                defPinpoinInstantiate.name = "PinpoinClone_PinPoinMoveTo-" + pinpoin.id_target;
                GameObject pinpoinMT = defPinpoinInstantiate.transform.Find("MoveTo").gameObject;
                pinpoinMT.SetActive(true);

                tapObjectManager.btnName = defPinpoinInstantiate.name;
                tapObjectManager.floatingMenuManager = this;

                pinpoinMT.transform.Find("Label").gameObject.SetActive(true);
                pinpoinMT.transform.Find("Label/Canvas/Text").GetComponent<Text>().text = pinpoin.target;
            } else {
                defPinpoinInstantiate.name = "PinpoinClone_PinPoinDescription-" + pinpoin.id_pinpoint;
                GameObject pinpoinPD = defPinpoinInstantiate.transform.Find("Property").gameObject;
                pinpoinPD.SetActive(true);

                tapObjectManager.btnName = defPinpoinInstantiate.name;
                tapObjectManager.floatingMenuManager = this;

                pinpoinPD.transform.Find("Deskripsi/Canvas/Image/Text").GetComponent<Text>().text = pinpoin.description;
            }

            float posX = float.Parse(pinpoin.x, CultureInfo.InvariantCulture.NumberFormat);
            float posY = float.Parse(pinpoin.y, CultureInfo.InvariantCulture.NumberFormat);
            float posZ = float.Parse(pinpoin.z, CultureInfo.InvariantCulture.NumberFormat);

            // Stored coordinates are multiplied by 100 in world space, and the prefab's scale is
            // multiplied by 100 to match.
            defPinpoinInstantiate.transform.position = new Vector3(posX * 100f, posY * 100f, posZ * 100f);
            defPinpoinInstantiate.transform.localScale = new Vector3(defPinpoinInstantiate.transform.localScale.x * 100f, defPinpoinInstantiate.transform.localScale.y * 100f, defPinpoinInstantiate.transform.localScale.z * 100f);

            defPinpoinInstantiate = null;
            Resources.UnloadUnusedAssets();
        }
    }

    private IEnumerator IEnumeratorSetSphereImageFirst(string urlImage360) {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        urlImage360 = "file://" + urlImage360;

        using (WWW www = new WWW(urlImage360, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                // The texture is created at 5000x2500 before the file is read into it. The first
                // room's image goes straight onto rend, with no staging.
                Texture2D texture = new Texture2D(5000, 2500, TextureFormat.RGB24, false);
                www.LoadImageIntoTexture(texture);
                texture.Compress(false);
                texture.Apply(false, false);
                rend.mainTexture = texture;
                // The background's StartRoom trigger fires one second after the sphere's FadeIn
                // trigger is set.
                Invoke("StartRoomBackground", 1f);
                animatorSphere.SetTrigger("FadeIn");
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception) {

            }
        }
    }

    private IEnumerator IEnumeratorSetSphereImage(string urlImage360) {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        urlImage360 = "file://" + urlImage360;

        using (WWW www = new WWW(urlImage360, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                Texture2D texture = new Texture2D(4096, 2048, TextureFormat.RGB24, false);
                www.LoadImageIntoTexture(texture);
                texture.Compress(false);
                texture.Apply(false, false);
                // The new image goes into the helper material first. SetSameTexture copies it onto
                // rend 2.5 seconds after FadeOut, so the visible sphere changes only after the
                // fade.
                rendHelper.mainTexture = texture;
                animatorSphere.SetTrigger("FadeOut");
                Invoke("SetSameTexture", 2.5f);
                ShowUI();
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception) {

            }
        }
    }

    private void SetSameTexture() {
        // The second step of a staged load: it makes the main material match the helper, then
        // tells the sphere animator the texture is in place.
        rend.mainTexture = rendHelper.mainTexture;
        animatorSphere.SetTrigger("SetTexture");
    }

    private IEnumerator IEnumeratorSetSphereImageStyle() {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        // Reads the URL from the field, because Invoke in SetSphereStyle cannot pass arguments.
        string urlImage360 = "file://" + currentUrlImage360;

        using (WWW www = new WWW(urlImage360, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                Texture2D texture = new Texture2D(3000, 1500, TextureFormat.RGB24, false);
                www.LoadImageIntoTexture(texture);
                texture.Compress(false);
                texture.Apply(false, false);
                rendHelper.mainTexture = texture;
                animatorSphere.SetTrigger("FadeOut");
                Invoke("SetSameTexture", 2.5f);
                ShowUI();
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception) {

            }
        }
    }


    private void StartRoomBackground() {
        animatorBackground.SetTrigger("StartRoom");
    }

    private void FadeOutBackground() {
        animatorBackground.SetTrigger("FadeOut");
        animatorBG3D.SetTrigger("FadeOut");
    }

    private IEnumerator IEnumeratorSetStyleMenuImage(Image image2D, string urlImageMenuStyle) {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        urlImageMenuStyle = "file://" + urlImageMenuStyle;

        using (WWW www = new WWW(urlImageMenuStyle, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                // Errors are only logged, so a missing thumbnail leaves the button's original
                // sprite.
                image2D.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception e) {
                Debug.Log(e.Message + " : sampeu");
            }
        }
    }


    private void SetDefaultPos() {

    }

    public void ShowHideDescriptionObject(string namePinpoin) {
        string descr = string.Empty;
        bool found = false;
        GameObject goPinpoinSelected = null;
        // Looks the container up by scene name rather than through containerPinpoin, and scans
        // only children whose names contain "BoxPinPoin".
        GameObject pinpoinContainer = GameObject.Find("ContainerPinPoint");
        for (int i = 0; i < pinpoinContainer.transform.childCount; i++) {
            if (pinpoinContainer.transform.GetChild(i).gameObject.name.Contains("BoxPinPoin")) {
                for (int j = 0; j < pinpoinContainer.transform.GetChild(i).gameObject.transform.childCount; j++) {
                    if (pinpoinContainer.transform.GetChild(i).gameObject.transform.GetChild(j).gameObject.name == namePinpoin) {
                        // The hidden "ShowHide" Text acts as the state flag: "show" means the
                        // description is visible now.
                        descr = pinpoinContainer.transform.GetChild(i).gameObject.transform.GetChild(j).transform.Find("Property/Deskripsi/Canvas/Image/ShowHide").gameObject.GetComponent<Text>().text;
                        goPinpoinSelected = pinpoinContainer.transform.GetChild(i).gameObject.transform.GetChild(j).gameObject;
                        found = true;
                        break;
                    }
                }
                if (found == true) {
                    break;
                }
            }
        }

        if (found == true) {
            if (descr == "show") {
                // Transform.Find also reaches inactive children, so the flag can still be
                // rewritten after its parent is deactivated.
                goPinpoinSelected.transform.Find("Property/Deskripsi").gameObject.SetActive(false);
                goPinpoinSelected.transform.Find("Property/Deskripsi/Canvas/Image/ShowHide").gameObject.GetComponent<Text>().text = "hide";
            } else {
                goPinpoinSelected.transform.Find("Property/Deskripsi").gameObject.SetActive(true);
                goPinpoinSelected.transform.Find("Property/Deskripsi/Canvas/Image/ShowHide").gameObject.GetComponent<Text>().text = "show";
            }
        }
    }

    public void ChangeRoom(string idSphere360) {
        HideUI();
        // Closing menus re-enables containerPinpoin, and the sphere loader's ShowUI later re-shows
        // the pinpoints.
        HideAllMenu();
        foreach (var bplb in listBoxPinPoin) {
            bplb.SetActive(false);
        }

        foreach (var bpls in listBoxStyle) {
            bpls.SetActive(false);
        }

        foreach (var bpms in listBoxStyleMalam) {
            bpms.SetActive(false);
        }

        // If no room has this id, currentTigaEnamPuluh stays the same, and that room's boxes are
        // turned back on.
        foreach (var tigaEnamPuluh in list360) {
            if (tigaEnamPuluh.id_360 == idSphere360) {
                currentTigaEnamPuluh = tigaEnamPuluh;
                break;
            }
        }

        // The boxes must be switched after currentTigaEnamPuluh is updated, because SetActiveBox
        // matches against it.
        SetActiveBox(listBoxPinPoin);
        SetActiveBox(listBoxStyle);
        SetActiveBox(listBoxStyleMalam);

        SetSphereDefault();
    }

    private void SetActiveBox(List<GameObject> list) {
        foreach (var b in list) {
            // Takes the text after the first '-', so "BoxPinPoin-12" gives "12"; room ids must not
            // contain '-'. Only the first matching box is activated.
            string[] name = b.name.Split('-');
            if (name[1] == currentTigaEnamPuluh.id_360) {
                b.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Called repeatedly while a button is gazed at. At 0.8 per second the ring fills from 0 to 1
    /// in about 1.25 seconds, then resets and fires ChangeMenu with the name already in
    /// selectedMenu.
    /// </summary>
    public void CircleToBig() {
        // set button color to hover color
        if (goSelected.name.Contains("IconMenu")) {
            Image image = goSelected.GetComponent<Image>();

            image.color = hoverColor;
        } else if (goSelected.name.Contains("MenuStyleRoom")) {
            // Style buttons show a "Hover" child instead of changing their colour.
            goSelected.transform.Find("Hover").gameObject.SetActive(true);
        }

        // progress is not yet 100% animation
        if (circleProgress.fillAmount < 1f) {
            circleProgress.fillAmount += 0.8f * Time.deltaTime;
        }
        // animation progress is 100%
        else {
            circleProgress.fillAmount = 0;
            ChangeMenu();
        }
    }

    public void CircleToSmall() {
        circleProgress.fillAmount = 0;
    }

    public void ChangeMenu(string btnName = "") {
        // jika ada button name
        if (!String.IsNullOrEmpty(btnName)) {
            // set menu selected = name button
            selectedMenu = btnName;
        }
        // Menu buttons act only while moveMenu.cannotMove is true. Pinpoint, style and layout
        // selections below are handled either way.
        if (moveMenu.cannotMove) {
            // show floating menu
            if (selectedMenu == "btn_show_menu") {
                isShowMenuFloating = true;
            }

            // hide floating menu
            if (selectedMenu == "btn_close_menu") {
                isCloseMenuFloating = true;
            }
            else if (selectedMenu == "btn_recenter") {
                GvrCardboardHelpers.Recenter();
            }
            // action half cube btn main menu
            else if (selectedMenu == "IconMenu-Style") {
                // The style menu opens only if the room has more than one image and more than one
                // button exists project-wide for the current day or night side.
                if (currentTigaEnamPuluh.list_image.Count > 1) {
                    if ((isSiang && totalSiang > 1) || (!isSiang && totalMalam > 1)) {
                        ShowMenuStyle();
                    } else {
                        ShowInfoMenu("No other style");                        
                    }
                } else {
                    ShowInfoMenu("No other style");                    
                }
            }
            else if (selectedMenu == "IconMenu-Layout") {
                if (listLayout.Count > 0) {
                    ShowMenuLayout();
                } else {
                    ShowInfoMenu("No layout");
                }
            }
            else if (selectedMenu == "IconMenu-Settings") {
                ShowMenuSettings();
            }
            else if (selectedMenu == "IconMenu-Help") {
                ShowMenuHelper();
            }
            else if (selectedMenu == "IconMenu-Quit") {
                ShowMenuQuit();
            }

            // children menu settings
            else if (selectedMenu == "IconMenu-RotateSpeedUp") {
                ChangeValueRotateSpeed("up");
            } else if (selectedMenu == "IconMenu-RotateSpeedDown") {
                ChangeValueRotateSpeed("down");
            } else if (selectedMenu == "IconMenu-VolumeUp") {
                ChangeValueVolume("up");
            } else if (selectedMenu == "IconMenu-VolumeDown") {
                ChangeValueVolume("down");
            } else if (selectedMenu == "IconMenu-VRSimulation") {
                ChangeSimulationVr();
            }

            // children menu quit
            else if (selectedMenu == "IconMenu-QuitNo") {
                // The quit menu is already open, so this call closes it, and then movement is
                // released.
                ShowMenuQuit();
                moveMenu.cannotMove = false;
            } else if (selectedMenu == "IconMenu-SiangMalam") {
                ChangeSiangMalam();
            } else if (selectedMenu == "IconMenu-QuitYes") {
                // Switches the gyro-based simulation off and leaves VR mode before returning to
                // the "App" scene.
                SetOffModeVR();
                vrToggle.SetOffVrMode();
                loadSceneManager.LoadSceneFrom360("App");
            }
        }

        if (selectedMenu.Contains("PinpoinClone_PinPoinMoveTo")) {
            string[] name = selectedMenu.Split('-');
            ChangeRoom(name[1]);
        }

        if (selectedMenu.Contains("PinpoinClone_PinPoinDescription")) {
            ShowHideDescriptionObject(selectedMenu);
        }

        // half cube style room
        if (selectedMenu.Contains("MenuStyleRoom")) {
            string[] name = selectedMenu.Split('-');
            // A style choice closes the menus and releases movement. currStyleName is updated
            // before the load so a later day/night toggle starts from the chosen style.
            moveMenu.cannotMove = false;
            HideAllMenu();
            foreach (var img360 in currentTigaEnamPuluh.list_image) {
                if (img360.id_image == name[1]) {
                    currStyleName = img360.style_name;
                    break;
                }
            }
            SetSphereStyle(name[1]);
        }

        if (selectedMenu.Contains("PinLayout")) {
            string[] name = selectedMenu.Split('-');
            moveMenu.cannotMove = false;
            HideAllMenu();
            ChangeRoom(name[1]);
        }

        // Cleared after every call, so the next gaze has to set a new name before a fill can
        // trigger anything.
        selectedMenu = String.Empty;
        isHover = true;

    }

    private void ShowInfoMenu(string info) {
        textInfoMenu.text = info;
        // The message clears after two seconds. A new message within that window does not cancel
        // the earlier Invoke.
        Invoke("HideInfoMenu", 2f);
    }

    private void HideInfoMenu() {
        textInfoMenu.text = string.Empty;
    }

    private void ShowMenuStyle() {
        // Pressing again while either style container is open closes everything. Otherwise the
        // container for the current isSiang side opens, and the pinpoints are hidden.
        if (containerStyleMenu.active || containerStyleMenuMalam.active) {
            HideAllMenu();
        } else {
            HideAllMenu();
            textStyleMenu.text = "Close";
            containerPinpoin.SetActive(false);
            if (isSiang) {
                containerStyleMenu.SetActive(true);
            } else {
                containerStyleMenuMalam.SetActive(true);
            }
        }
    }

    private void ShowMenuSettings() {
        if (containerSettingsMenu.active) {
            HideAllMenu();
        } else {
            HideAllMenu();
            textSettingMenu.text = "Close";
            containerSettingsMenu.SetActive(true);
            containerPinpoin.SetActive(false);
        }
    }

    private void ShowMenuLayout() {
        if (containerLayoutMenu.active) {
            HideAllMenu();
        } else {
            HideAllMenu();
            textLayoutMenu.text = "Close";
            containerLayoutMenu.SetActive(true);
            containerPinpoin.SetActive(false);
        }
    }

    private void ShowMenuQuit() {
        if (containerQuitMenu.active) {
            HideAllMenu();
        } else {
            HideAllMenu();
            textQuitMenu.text = "Close";
            containerQuitMenu.SetActive(true);
            containerPinpoin.SetActive(false);
        }
    }

    private void ShowMenuHelper() {
        if (containerHelperMenu.active) {
            HideAllMenu();
        } else {
            HideAllMenu();
            textHelperMenu.text = "Close";
            containerHelperMenu.SetActive(true);
            containerPinpoin.SetActive(false);
        }
    }

    private void HideAllMenu() {
        // Labels are reset only for containers that are still open, so this must run before they
        // are deactivated below.
        if (containerStyleMenu.active) {
            textStyleMenu.text = "Styles";
        }
        if (containerStyleMenuMalam.active) {
            textStyleMenu.text = "Styles";
        }

        if (containerSettingsMenu.active) {
            textSettingMenu.text = "Settings";
        }

        if (containerLayoutMenu.active) {
            textLayoutMenu.text = "Layout";
        }

        if (containerQuitMenu.active) {
            textQuitMenu.text = "Quit";
        }

        if (containerHelperMenu.active) { 
            textHelperMenu.text = "Help";
        }

        containerStyleMenu.SetActive(false);
        containerStyleMenuMalam.SetActive(false);
        containerSettingsMenu.SetActive(false);
        containerLayoutMenu.SetActive(false);
        containerQuitMenu.SetActive(false);
        containerHelperMenu.SetActive(false);

        // Closing menus always brings the pinpoints back, including during a sphere load that had
        // hidden them.
        containerPinpoin.SetActive(true);
    }

    void HideUI() {
        containerPinpoin.SetActive(false);
    }

    void ShowUI() {
        containerPinpoin.SetActive(true);
    }

    #region LOADING TEXTURE
    private void SetSphere() {
        int idx = 0;
        // Starts one loading coroutine per image in every room. The textures built there are not
        // assigned to anything.
        foreach (var tigaEnamPuluh in list360) {
            foreach (var img360 in tigaEnamPuluh.list_image) {
                StartCoroutine(IEnumeratorSetSphere(img360.image_url));
                Resources.UnloadUnusedAssets();
            }
            idx += 1;
        }
    }

    private IEnumerator IEnumeratorSetSphere(string urlImage360) {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Plexus-Kunkun3D");

        urlImage360 = "file://" + urlImage360;

        using (WWW www = new WWW(urlImage360, null, headers)) {
            yield return www;

            while (!www.isDone) {
                yield return null;
            }

            try {
                Texture2D texture = new Texture2D(3000, 1500, TextureFormat.RGB24, false);
                www.LoadImageIntoTexture(texture);
                texture.Compress(false);
                texture.Apply(false, false);
                Resources.UnloadUnusedAssets();
                GC.Collect();
            } catch (Exception) {

            }
        }
    }
    #endregion

    private void ChangeValueRotateSpeed(string type) {
        if (type == "up") {
            // The check runs before the step, so the top value is 10, shown as "100 %". Down steps
            // stop at 0. For example, 5 goes to 5.5 and shows "55 %".
            if (swipeRotation.turnSpeed < 10) {
                swipeRotation.turnSpeed += 0.5f;
            }
        } else {
            if (swipeRotation.turnSpeed > 0) {
                swipeRotation.turnSpeed -= 0.5f;
            }
        }
        textInfoRotateSpeed.text = (swipeRotation.turnSpeed * 10f) + " %";
    }

    private void ChangeValueVolume(string type) {
        if (type == "up") {
            // Steps by 0.05. Rounding the display absorbs float drift, so 0.95 + 0.05 shows "100
            // %".
            if (audioSource.volume < 1) {
                audioSource.volume += 0.05f;
            }
        } else {
            if (audioSource.volume > 0) {
                audioSource.volume -= 0.05f;
            }
        }
        textInfoVolume.text = Mathf.RoundToInt(audioSource.volume * 100f) + " %";
    }

    private void ChangeSimulationVr() {
        // The on/off state lives in the Text component's GameObject name, not its displayed text.
        // The gyroscope is switched together with the simulation flag.
        if (textValueSimulationVr.name == "off") {
            iconSimulationVr.sprite = iconOn;
            textValueSimulationVr.name = "on";
            vrMouseController.isSimulationVr = true;
            Input.gyro.enabled = true;
        } else {
            iconSimulationVr.sprite = iconOff;
            textValueSimulationVr.name = "off";
            vrMouseController.isSimulationVr = false;
            Input.gyro.enabled = false;
        }
    }

    /// <summary>
    /// Forces the off state no matter what it was, so the gyroscope is disabled before the scene is
    /// left.
    /// </summary>
    void SetOffModeVR() {
        iconSimulationVr.sprite = iconOff;
        textValueSimulationVr.name = "off";
        vrMouseController.isSimulationVr = false;
        Input.gyro.enabled = false;
    }
}
