/*
 * Shows a scrolling list of projects and keeps their files under Application.persistentDataPath in
 * step with the server. Rows come from dbManager; if it holds no records, the list is fetched
 * through apiConnection, whose replies come back to the Callback methods here. For each fetched
 * project a cover download starts a thumbnail download, which builds a ProjectDB record, and the
 * last one to finish saves them all and rebuilds the rows. A full project download is a chain of
 * coroutines that handles one 360 image at a time, using the shared indexObject360 and
 * indexImage360 counters, and ends in EditProject360, which stores the collected data as JSON. The
 * typePanelWarning and currentTextIdProject fields carry the user's choice from the warning panel
 * to ActionFromPanelWarning and to the final toast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ListProjectManager : MonoBehaviour
{
	public ToastManager toastManager;
	
	public ApiConnection apiConnection;

	public HelperManager helperManager;
	
	public DatabaseSqlLiteManager dbManager;

	public RectTransform thumb;

	public RectTransform containerTransform;

	/// <summary>
	/// Last result of dbManager.GetProject. ShowProjectList builds its rows from it, and the sync
	/// callback compares it against the server's ids, so it is reloaded after every save or delete.
	/// </summary>
	private IEnumerable<ProjectDB> listLocalProject;

	/// <summary>
	/// Records built by the thumbnail downloads. CallbackShowListProject creates a fresh list, and
	/// SaveProjectList writes it to the store.
	/// </summary>
	private List<ProjectDB> projectList;

	/// <summary>
	/// Indexes of the cover downloads still pending. CheckIndex removes them by value, so downloads
	/// may finish in any order.
	/// </summary>
	private List<int> listIndex;

	private List<int> listIndex360;
	
	private List<int> listIndexImage360;

	/// <summary>
	/// 360 objects whose images have all been saved, in download order. EditProject360 serializes
	/// this list into json_360.
	/// </summary>
	private List<TigaEnamPuluh> listTigaEnamPuluh;
	
	/// <summary>
	/// Images finished for the 360 object now downloading. It is reset at the start of each object.
	/// </summary>
	private List<Image360> listImage360Array;
	
	public Text textInfo;

	public GameObject panelWarning;

	public Text textTitleWarning;
	
	/// <summary>
	/// The row's id Text given to the last warning panel opened. ActionFromPanelWarning passes it
	/// on.
	/// </summary>
	private Text currentTextIdProject;

	/// <summary>
	/// Holds "update", "delete" or empty. It selects the confirm action, and EditProject360 reads
	/// it to choose its toast text.
	/// </summary>
	private string typePanelWarning;

	public RectTransform loadMoreRectTransform;

	private int totalProject;
	
	/// <summary>
	/// Top offset of the next row. Rows start at 280 and step 315, so they sit at 280, 595, 910 and
	/// so on.
	/// </summary>
	private float yPos = 280;
	
	public GameObject pageTutVr;
	
	/// <summary>
	/// Whole percent added per finished project, from integer division: 3 projects give 33 each, so
	/// the display ends at 99.
	/// </summary>
	private int prosesDownloadListProject;

	private int tpDownloadListProject;

	/// <summary>
	/// Whole percent added per 360 image: 5 images in total give 20 each.
	/// </summary>
	private int prosesDownload360Image;

	private int tpDownload360Image;

	/// <summary>
	/// Positions in the 360 download chain. DownloadProject and DownloadUpdateProject reset both to
	/// 0 before a chain starts.
	/// </summary>
	private int indexObject360;

	private int indexImage360;

	// Update is called once per frame
	private void Update()
	{
		// Escape is ignored while the loading panel is active, so the page can't be left during a
		// download.
		if (Input.GetKeyDown(KeyCode.Escape) && !apiConnection.loadingPanel.active) 
		{
			BackFromPageListProject();
		}
	}

	public void ShowPageTutVr()
	{
		// Clears the loading texts so the tutorial page opens without leftover progress.
		apiConnection.textInfoLoading.text = string.Empty;
		apiConnection.textInfoPersentase.text = string.Empty;
		pageTutVr.SetActive(true);
	}

	public void ShowListProject()
	{
		// Resets the layout state that ShowProjectList builds up, before any rows are rebuilt.
		loadMoreRectTransform.gameObject.SetActive(false);
		yPos = 280;
		totalProject = 0;
		listLocalProject = dbManager.GetProject();
		// Local records take priority. The server is asked for the first page only when the store
		// returns null or nothing.
		if (listLocalProject != null && CheckCountIEnumerable(listLocalProject) > 0)
		{
			ShowProjectList();
		}
		else
		{
			apiConnection.GetDataListProject(this, 0);
		}
	}

	/// <summary>
	/// The button stays hidden until ShowProjectList or CallBackLoadMoreProjectEmpty shows it
	/// again.
	/// </summary>
	public void LoadMoreProject()
	{
		loadMoreRectTransform.gameObject.SetActive(false);
		apiConnection.GetDataListProjectSync(this, 0);
	}

	/// <summary>
	/// Sync step. Any local project whose id the server no longer returns has its record and whole
	/// folder deleted. For example, local ids {1,2,3} against server ids {2,3,4} delete 1. The
	/// remaining ids are then sent to GetDataLoadMore. listLocalProject is read here before
	/// anything is deleted, then reloaded.
	/// </summary>
	public void CallBackGetDataListProjectSync(ResListProjectJson resListProjectJson)
	{
		if (resListProjectJson.status == "SUCCESS")
		{
			List<string> serverIdProject = new List<string>();
			foreach (var v in resListProjectJson.data)
			{
				serverIdProject.Add(v.id);
			}

			List<string> localIdProject = new List<string>();
			foreach (var v in listLocalProject)
			{
				localIdProject.Add(v.id);
			}

			List<string> unsyncData = new List<string>();
			// Except returns distinct ids that are local only, so a duplicated local id is deleted
			// once.
			unsyncData = localIdProject.Except(serverIdProject).ToList();
			if (unsyncData.Count > 0)
			{
				foreach (string id in unsyncData)
				{
					DeleteSpesificProjectString(id);
				}
			}

			listLocalProject = dbManager.GetProject();
			// GetListId joins the remaining ids with commas, for example "2,3".
			apiConnection.GetDataLoadMore(this, GetListId(listLocalProject));
		}
		else
		{
			toastManager.ShowToast("error", "Failed to get list project");
		}
	}

	/// <summary>
	/// Ends a sync that brought no further projects. The list is rebuilt from the store through
	/// ShowListProject.
	/// </summary>
	public void CallBackLoadMoreProjectEmpty()
	{
		loadMoreRectTransform.gameObject.SetActive(true);
		apiConnection.HideLoadingPanel();
		toastManager.ShowToast("success", "Sync success");
		ShowListProject();
	}

	/// <summary>
	/// Starts one cover download per returned project, all running at once. With an empty data
	/// list, no download starts, so CheckIndex and SaveProjectList aren't reached from here.
	/// </summary>
	public void CallbackShowListProject(ResListProjectJson resListProjectJson)
	{
		if (resListProjectJson.status == "SUCCESS")
		{
			projectList = new List<ProjectDB>();
			listIndex = new List<int>();
			
			if (resListProjectJson.data.Count > 0)
			{
				tpDownloadListProject = 0;
				// Count is above zero here, so the division can't be by zero.
				prosesDownloadListProject = 100 / resListProjectJson.data.Count;
				
				apiConnection.textInfoPersentase.text = tpDownloadListProject+" %";
				
				for (int i = 0; i < resListProjectJson.data.Count; i++)
				{
					listIndex.Add(i);
					// Each index is recorded before its coroutine starts, so CheckIndex can see
					// how many downloads are still pending.
					StartCoroutine(IEnumeratorDownloadCoverImage(resListProjectJson.data[i], i));
				}
			}
		}
		else
		{
			toastManager.ShowToast("error", "Failed to get list project");
		}
	}

	/// <summary>
	/// Downloads a project's cover into the folder "&lt;is_free&gt;~project~&lt;name&gt;", replaces
	/// image_url with the local path and then starts the thumbnail download. On any exception it
	/// reports the message and still calls CheckIndex, so one failed project doesn't stop the final
	/// save.
	/// </summary>
	private IEnumerator IEnumeratorDownloadCoverImage(Project project, int index)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(project.image_url,null,headers))
		{
			yield return www;
			// The request was already yielded above. This loop only keeps waiting if isDone is
			// still false.
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				// PathUnder throws IOException when the name resolves outside persistentDataPath,
				// for example when it contains "..". The catch below then handles it.
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + project.image);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				project.image_url = localSavePath;
				
				StartCoroutine(IEnumeratorDownloadThumbImage(project, index));

                
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+project.image_url);
				textInfo.text = e.Message+" - "+project.image_url;	
				CheckIndex(index);
			}
		}
	}

	/// <summary>
	/// Saves the thumbnail next to the cover and turns the project into a ProjectDB record marked
	/// not downloaded with empty json_360. It adds the record to projectList and advances the
	/// percent. Convert.ToInt32 throws on a non-numeric id, so that project goes to the catch and
	/// is left out of projectList, but CheckIndex still runs.
	/// </summary>
	private IEnumerator IEnumeratorDownloadThumbImage(Project project, int index)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(project.imagethumb_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + project.imagethumb);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				project.imagethumb_url = localSavePath;
				project.is_download = "0";
				project.json_360 = string.Empty;

				var tempProject = new ProjectDB
				{
					id = project.id,
					id_int = Convert.ToInt32(project.id),
					name = project.name, 
					description = project.description,
					client_name = project.client_name,
					is_free = project.is_free,
					is_download = project.is_download,
					project_date = project.project_date,
					project_date_string = project.project_date_string,
					image = project.image,
					image_url = project.image_url,
					imagethumb = project.imagethumb,
					imagethumb_url = project.imagethumb_url,
					total_360 = project.total_360,
					json_360 = project.json_360
				};
				projectList.Add(tempProject);
                
				tpDownloadListProject += prosesDownloadListProject;
				apiConnection.textInfoPersentase.text = tpDownloadListProject+" %";
				CheckIndex(index);
                
                
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+project.imagethumb_url);
				textInfo.text = e.Message+" - "+project.imagethumb_url;	
				CheckIndex(index);
			}
		}
	}

	/// <summary>
	/// Called once per project, whether it succeeded or failed. With 3 downloads, the first two to
	/// finish remove their index, and the third finds Count equal to 1 and triggers the save.
	/// </summary>
	private void CheckIndex(int index)
	{
		if (listIndex.Count > 1)
		{
			listIndex.Remove(index);
		}
		else
		{
			apiConnection.textInfoLoading.text = "save the project to the local database";
			SaveProjectList();
		}
	}

	/// <summary>
	/// Sets all four edges as inset distances from the parent. offsetMax is negated because it
	/// measures from the top-right corner. For example, SetRect(rect, 15, 280, 15, 0) gives
	/// offsetMin (15,0) and offsetMax (-15,-280).
	/// </summary>
	public void SetRect(RectTransform trs, float left, float top, float right, float bottom)
	{
		trs.offsetMin = new Vector2(left, bottom);
		trs.offsetMax = new Vector2(-right, -top);
	}

	public void BackFromPageListProject()
	{
		// Only children whose name contains "ObjectProject~" are destroyed, so other children of
		// the container stay.
		foreach (Transform child in containerTransform.transform)
		{
			if (child.name.Contains("ObjectProject~"))
			{
				GameObject.Destroy(child.gameObject);
				Resources.UnloadUnusedAssets();
			}
		}
		helperManager.ChangeMenuFromScript("PageHome", string.Empty);
	}

	/// <summary>
	/// Inserts the collected records, if any, then reloads from the store and rebuilds the rows.
	/// The success toast is shown even when nothing was saved.
	/// </summary>
	public void SaveProjectList()
	{
		if (projectList.Count > 0)
		{
			dbManager.CreateProject(projectList);
			
		}
		
		apiConnection.HideLoadingPanel();

		listLocalProject = dbManager.GetProject();
		if (listLocalProject != null && CheckCountIEnumerable(listLocalProject) > 0)
		{
			ShowProjectList();
		}
		
		toastManager.ShowToast("succes", "projects list downloaded");
	}

	/// <summary>
	/// Rebuilds every row from listLocalProject. Only projects whose is_free is "0" or "1" get a
	/// row and count toward totalProject. Destroy takes effect at the end of the frame, so old rows
	/// still exist while new ones are added.
	/// </summary>
	public void ShowProjectList()
	{
		foreach (Transform child in containerTransform.transform)
		{
			if (child.name.Contains("ObjectProject~"))
			{
				GameObject.Destroy(child.gameObject);
				Resources.UnloadUnusedAssets();
			}
		}
		
		yPos = 280;
		totalProject = 0;
		
		foreach (var value in listLocalProject)
		{
			if (value.is_free == "0" || value.is_free == "1")
			{
				var container = containerTransform;
				var rect = Instantiate(thumb, thumb.transform.localPosition, thumb.transform.localRotation);
				rect.transform.parent = container.transform;
			
				// Sets the edge insets first. The height is then forced to 184 on the next line.
				SetRect(rect, 15, yPos, 15, 0);
				rect.sizeDelta = new Vector2(rect.sizeDelta.x, 184);
				rect.name = "ObjectProject~" + value.name;
				rect.localScale = new Vector3(1f, 1f, 1f);
				rect.gameObject.SetActive(true);

				yPos += 315;
			
				rect.transform.Find("Description/Title").GetComponent<Text>().text = value.name;
				rect.transform.Find("Description/Date").GetComponent<Text>().text = value.project_date_string;
			
				var tempDesc = value.description;
				// Cuts the description to 240 characters, drops the last space-separated word
				// (which may be cut off) and appends " ...". For example, "alpha beta gamma"
				// becomes "alpha beta ...", and a text with no space becomes " ...".
				if (tempDesc.Length > 240)
				{
					tempDesc = tempDesc.Substring(0,240);
				}
				var tempArrDesc = tempDesc.Split(new char[]{' '});
				Array.Resize(ref tempArrDesc, tempArrDesc.Length - 1);
				rect.transform.Find("Description/SubTitle").GetComponent<Text>().text = string.Join(" ", tempArrDesc) + " ...";
			
				var image = rect.transform.Find("Mask/Thumb").GetComponent<Image>();
				// The thumbnail loads from the local file asynchronously, so the row appears
				// before its sprite is set.
				StartCoroutine(IEnumeratorSetThumbImage(image, value));
			
				// These hidden texts hold the id and download state. DownloadProject and the
				// warning panels receive the IdProject Text, and HideTitle reads IsDownload.
				rect.transform.Find("IdProject").GetComponent<Text>().text = value.id;

				if (value.is_download == "1")
				{
					rect.transform.Find("IsDownload").GetComponent<Text>().text = "1";
				}
				else
				{
					rect.transform.Find("IsDownload").GetComponent<Text>().text = "0";
				}

				totalProject += 1;
			}
		}
		
			// yPos now points to the slot after the last row. The button's top is 55 above it:
			// after 2 rows yPos is 910 and the top is 855.
			SetRect(loadMoreRectTransform, 30, yPos-55, 30, 0);
			loadMoreRectTransform.sizeDelta = new Vector2(loadMoreRectTransform.sizeDelta.x, 65);
			loadMoreRectTransform.localScale = new Vector3(1f,1f,1f);
			loadMoreRectTransform.gameObject.SetActive(true);
		
		var xPos = containerTransform.sizeDelta.x;
	
		// The count covers every stored record, including ones skipped above for their is_free
		// value.
		if (CheckCountIEnumerable(listLocalProject) <= 10)
		{
			SetRect(containerTransform, 0,0,0,0);
		}
		
		containerTransform.localScale = new Vector3(1f,1f,1f);
		// Height is 336 per shown row plus 672. For example, 3 rows give 1680.
		containerTransform.sizeDelta = new Vector2(xPos,(336*totalProject)+672);
		apiConnection.HideLoadingPanel();
	}

	/// <summary>
	/// Swaps the title for the Download button or the Detail buttons, depending on the row's
	/// IsDownload text.
	/// </summary>
	public void HideTitle(GameObject go)
	{
		go.transform.Find("Description/Title").gameObject.SetActive(false);
		if (go.transform.Find("IsDownload").GetComponent<Text>().text == "1")
		{
			go.transform.Find("Description/ButtonDownload").gameObject.SetActive(false);
			go.transform.Find("Description/ContButtonDetail").gameObject.SetActive(true);
		}
		else
		{
			go.transform.Find("Description/ButtonDownload").gameObject.SetActive(true);
			go.transform.Find("Description/ContButtonDetail").gameObject.SetActive(false);
		}
	}
	
	public void ShowTitle(GameObject go)
	{
		go.transform.Find("Description/Title").gameObject.SetActive(true);
		go.transform.Find("Description/ButtonDownload").gameObject.SetActive(false);
		go.transform.Find("Description/ContButtonDetail").gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// Counts by enumerating the whole sequence, so each call walks it again.
	/// </summary>
	private int CheckCountIEnumerable(IEnumerable IEnum)
	{
		var count = 0;
		foreach (var v in IEnum)
		{
			count++;
		}

		return count;
	}

	/// <summary>
	/// Joins ids with commas and trims the trailing comma: ids 2 and 3 give "2,3", and no ids give
	/// an empty string. Each element is cast to ProjectDB.
	/// </summary>
	private string GetListId(IEnumerable IEnum)
	{
		string idList = string.Empty;
		foreach (ProjectDB v in IEnum)
		{
			idList += v.id+",";
		}

		if (idList.Length > 0)
		{
			idList = idList.Substring(0, idList.Length - 1);
		}
		return idList;
	}

	/// <summary>
	/// Adds a trailing separator to the root so that a sibling folder sharing the root's prefix
	/// doesn't pass the check. The comparison is ordinal. On success it returns the path as given,
	/// not the normalized one.
	/// </summary>
	private static string PathUnder(string baseDir, string path)
	{
		var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		var full = Path.GetFullPath(path);
		if (!full.StartsWith(root, StringComparison.Ordinal))
		{
			throw new IOException("Path is outside " + baseDir + ": " + path);
		}
		return path;
	}

	private IEnumerator IEnumeratorSetThumbImage(Image img, ProjectDB project)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		string tempImageSource = "file://" + project.imagethumb_url;
		
		using (var www = new WWW(tempImageSource,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				img.sprite = Sprite.Create(www.texture,  new Rect(0f, 0f, www.texture.width, www.texture.height),  Vector2.zero);
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+tempImageSource);
				textInfo.text = e.Message+" - "+tempImageSource;	
			}
		}
	}

	/// <summary>
	/// Clears typePanelWarning so a fresh download ends with the "Project downloaded" toast. An
	/// undownloaded project requests its details. A downloaded one clears the rows and opens the
	/// detail page, storing the id under PlayerPrefs key "IdProject".
	/// </summary>
	public void DownloadProject(Text idProject)
	{
		indexObject360 = 0;
		indexImage360 = 0;
		typePanelWarning = string.Empty;
		var project = dbManager.GetProjectWithSpesificId(idProject.text);
		if (project.is_download == "0")
		{
			apiConnection.GetDataListProjectDetail(this, idProject.text);
		}
		else
		{
			foreach (Transform child in containerTransform.transform)
			{
				if (child.name.Contains("ObjectProject~"))
				{
					GameObject.Destroy(child.gameObject);
					Resources.UnloadUnusedAssets();
				}
			}
			helperManager.ChangeMenuFromScript("PageDetailProyek", idProject.text);
			PlayerPrefs.SetString("IdProject", idProject.text);
		}
	}

	/// <summary>
	/// Works on the first data entry only. The first layout image downloads alongside the 360 chain
	/// and isn't waited for. The percent per image comes from the summed total_image values: two
	/// objects with 3 and 2 images give 100/5 = 20 per image.
	/// </summary>
	public void CallbackShowListProjectDetail(ResProjectDetailJson resProjectDetailJson)
	{
		if (resProjectDetailJson.status == "SUCCESS")
		{
			if (resProjectDetailJson.data[0].list_layout.Count > 0)
			{
				DownloadLayoutImage(resProjectDetailJson.data[0],resProjectDetailJson.data[0].list_layout[0]);
			}

			if (resProjectDetailJson.data[0].list_360.Count > 0)
			{
				var totalImage360 = 0;
				for(int k = 0; k < resProjectDetailJson.data[0].list_360.Count; k++)
				{
					totalImage360 += Convert.ToInt32(resProjectDetailJson.data[0].list_360[k].total_image);
				}

				tpDownload360Image = 0;
				prosesDownload360Image = 100 / totalImage360;
				
				listTigaEnamPuluh = new List<TigaEnamPuluh>();
				// The result list is reset before the chain, and DownloadList360Object passes
				// through it again as each object completes.
				DownloadList360Object(resProjectDetailJson.data[0], resProjectDetailJson.data[0].list_360);
			}
			else
			{
				apiConnection.HideLoadingPanel();
				toastManager.ShowToast("error", "No file 360");
			}
		}
		else
		{
			toastManager.ShowToast("error", "Failed to download");
		}
	}

	/// <summary>
	/// The catch covers only starting the coroutine. Errors inside the download are handled there.
	/// </summary>
	private void DownloadLayoutImage(Project project, Layout layout)
	{
		try
		{
			apiConnection.textInfoLoading.text = "Download layout";
			StartCoroutine(IEnumeratorDownloadLayoutImage(project, layout));
		}
		catch (Exception e)
		{
			apiConnection.HideLoadingPanel();
			toastManager.ShowToast("error", "Connection lost, please try again");
		}
	}

	/// <summary>
	/// Saves the layout image into the project's "layout" subfolder and replaces layout.image_url
	/// with the local path. A failure is only reported, and the 360 chain goes on.
	/// </summary>
	private IEnumerator IEnumeratorDownloadLayoutImage(Project project, Layout layout)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(layout.image_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				//Media Layout
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name+"/layout");
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + layout.image);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				layout.image_url = localSavePath;
                
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+layout.image_url);
				textInfo.text = e.Message+" - "+layout.image_url;	
			}
		}
	}
	
	/// <summary>
	/// If objects remain, it resets the per-object image list and starts the current object's
	/// images. Once indexObject360 passes the last object, the chain finishes in EditProject360.
	/// </summary>
	private void DownloadList360Object(Project project, List<TigaEnamPuluh> listObject360)
	{
		if (indexObject360 < listObject360.Count)
		{
			listImage360Array = new List<Image360>();
			DownloadList360Image(project, listObject360[indexObject360], listObject360[indexObject360].list_image, listObject360);
		}
		else
		{
			EditProject360(project, project.id);
		}
	}

	/// <summary>
	/// The percent is bumped as each image starts, so with 5 images at 20 each it shows 100 when
	/// the fifth begins. After an object's last image, it records the object, moves to the next one
	/// and restarts the image index at 0.
	/// </summary>
	private void DownloadList360Image(Project project, TigaEnamPuluh object360, List<Image360> listImage360, List<TigaEnamPuluh> listObject360)
	{
		try
		{
			if (indexImage360 < listImage360.Count)
			{
				tpDownload360Image += prosesDownload360Image;
				apiConnection.textInfoPersentase.text = tpDownload360Image+" %";
				
				StartCoroutine(IEnumeratorDownload360Image(project, object360, listImage360[indexImage360], listImage360, listObject360));
			}
			else
			{
				indexObject360++;
				indexImage360 = 0;
				listTigaEnamPuluh.Add(object360);
				DownloadList360Object(project, listObject360);
			}
		}
		catch (Exception e)
		{
			apiConnection.HideLoadingPanel();
			toastManager.ShowToast("error", "Connection lost, please try again");
		}
	}

	/// <summary>
	/// Saves one 360 image into the "360" subfolder, replaces its image_url with the local path and
	/// then fetches its thumbnail. A failure hides the loading panel, and the chain goes no
	/// further.
	/// </summary>
	private IEnumerator IEnumeratorDownload360Image(Project project, TigaEnamPuluh tigaEnamPuluh, Image360 Image360,List<Image360> listImage360, List<TigaEnamPuluh> listObject360)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(Image360.image_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name+"/360");
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + Image360.image);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				Image360.image_url = localSavePath;
				
				StartCoroutine(IEnumeratorDownload360ImageThumb(project, tigaEnamPuluh, Image360, listImage360, listObject360));

                
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+Image360.image_url);
				textInfo.text = e.Message+" - "+Image360.image_url;	
				apiConnection.HideLoadingPanel();
				toastManager.ShowToast("error", "Connection lost, please try again");
			}
		}
	}

	/// <summary>
	/// No directory is created here, because the image step before it has already created the "360"
	/// folder.
	/// </summary>
	private IEnumerator IEnumeratorDownload360ImageThumb(Project project, TigaEnamPuluh tigaEnamPuluh, Image360 Image360, List<Image360> listImage360, List<TigaEnamPuluh> listObject360)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(Image360.thumbnail_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name+"/360");
				var localSavePath = PathUnder(path, path + "/" + Image360.thumbnail);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				Image360.thumbnail_url = localSavePath;
				
				// The index advances only after the thumbnail is written. A failure here stops the
				// chain, and EditProject360 is never reached; the catch ends the loading.
				listImage360Array.Add(Image360);
				
				indexImage360++;
				DownloadList360Image(project, tigaEnamPuluh, listImage360, listObject360);
				
				// This cleanup runs after the next download in the chain has already been started.
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+Image360.thumbnail_url);
				textInfo.text = e.Message+" - "+Image360.thumbnail_url;	
				apiConnection.HideLoadingPanel();
				toastManager.ShowToast("error", "Connection lost, please try again");
			}
		}
	}

	/// <summary>
	/// Stores the collected 360 objects and the project's layouts as JSON on the stored record and
	/// marks it downloaded. The row is found by its full hierarchy path and project name. If no row
	/// matches, the exception goes to the catch, which only logs, and the save and the
	/// loading-panel hide are skipped.
	/// </summary>
	private void EditProject360(Project currentProject, string idProject)
	{
		try
		{
			string tempJson360 = JsonConvert.SerializeObject(listTigaEnamPuluh);
			string tempJsonLayout = JsonConvert.SerializeObject(currentProject.list_layout);
            
			var project = dbManager.GetProjectWithSpesificId(idProject);
			project.json_360 = tempJson360;
			project.json_layout = tempJsonLayout;
			project.is_download = "1";
			
			GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/IsDownload").GetComponent<Text>().text = "1";
			
        
			dbManager.EditProjectImageCover(project);
			
			
			GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/Description/ButtonDownload").SetActive(false);
			GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/Description/ContButtonDetail").SetActive(true);
			
			apiConnection.HideLoadingPanel();
			// The "update" value set by ShowPanelWarningUpdate lasts through the whole update
			// chain until this point.
			if (typePanelWarning == "update")
			{
				toastManager.ShowToast("succes", "Project updated");
			}
			else
			{
				toastManager.ShowToast("succes", "Project downloaded");
			}
			typePanelWarning = string.Empty;
		}
		catch (Exception e)
		{
			Debug.Log("tahap EditProject360 : " + e.Message);
			textInfo.text = "tahap EditProject360 : " + e.Message;
		}
	}

	/// <summary>
	/// Clears the downloaded content but keeps the record, cover and thumbnail, so the row stays
	/// and shows the Download button again. Only the "360" and "layout" subfolders are deleted.
	/// </summary>
	public void DeleteSpesificProject(Text idProject)
	{
		var project = dbManager.GetProjectWithSpesificId(idProject.text);
		project.json_360 = string.Empty;
		project.json_layout = string.Empty;
		project.is_download = "0";
		dbManager.EditProjectImageCover(project);
			
		GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/IsDownload").GetComponent<Text>().text = "0";
		
		var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name+"/360");
		var exists = Directory.Exists(path);
		if (exists) Directory.Delete(path, true);
		
		var path2 = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name+"/layout");
		var exists2 = Directory.Exists(path2);
		if (exists2) Directory.Delete(path2, true);
        
		GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/Description/ButtonDownload").SetActive(true);
		GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name+"/Description/ContButtonDetail").SetActive(false);
		
		toastManager.ShowToast("succes", "Project removed");
		typePanelWarning = string.Empty;
	}
	
	/// <summary>
	/// Used by sync. It deletes the record and the whole project folder but leaves any row on
	/// screen untouched.
	/// </summary>
	public void DeleteSpesificProjectString(string idProject)
	{
		var project = dbManager.GetProjectWithSpesificId(idProject);
		dbManager.DeleteSpesificProject(project);
		var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
		var exists = Directory.Exists(path);
		if (exists) Directory.Delete(path, true);
	}

	/// <summary>
	/// Deletes the whole project folder, finds the row under its current name and downloads
	/// everything again. typePanelWarning stays "update" for EditProject360.
	/// </summary>
	public void UpdateProject(Text idProject)
	{
		var project = dbManager.GetProjectWithSpesificId(idProject.text);
		var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
		var exists = Directory.Exists(path);
		if (exists) Directory.Delete(path, true);
		var go = GameObject.Find("Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~"+project.name);
		DownloadUpdateProject(idProject, go);
	}

	/// <summary>
	/// Unlike DownloadProject, this leaves typePanelWarning as it is.
	/// </summary>
	public void DownloadUpdateProject(Text idProject, GameObject go)
	{
		indexObject360 = 0;
		indexImage360 = 0;
		apiConnection.GetDataUpdateProject(this, idProject.text, go);
	}

	public void CallbackShowUpdateProject(ResProjectDetailJson resListProjectJson, GameObject go)
	{
		if (resListProjectJson.status == "SUCCESS")
		{
			StartCoroutine(IEnumeratorDownloadUpdateCoverImage(resListProjectJson.data[0], resListProjectJson, go));
		}
		else
		{
			toastManager.ShowToast("error", "Failed to download");
		}
	}
	
	/// <summary>
	/// Renames the row to the server's current name first, so the later GameObject.Find lookups in
	/// EditProject360 match it. The rest follows the cover download used for the list, but a
	/// failure ends the update and hides the loading panel.
	/// </summary>
	private IEnumerator IEnumeratorDownloadUpdateCoverImage(Project project, ResProjectDetailJson resListProjectJson, GameObject go)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(project.image_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				go.name = "ObjectProject~" + project.name;
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + project.image);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				project.image_url = localSavePath;
				
				StartCoroutine(IEnumeratorDownloadUpdateThumbImage(project, resListProjectJson, go));
                
				Resources.UnloadUnusedAssets();
				GC.Collect();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+project.image_url);
				textInfo.text = e.Message+" - "+project.image_url;	
				apiConnection.HideLoadingPanel();
				toastManager.ShowToast("error", "Connection lost, please try again");
			}
		}
	}
	
	private IEnumerator IEnumeratorDownloadUpdateThumbImage(Project project, ResProjectDetailJson resListProjectJson, GameObject go)
	{
		Hashtable headers = new Hashtable();
		headers.Add("User-Agent", "Studio-Kunkun3D");
		using (var www = new WWW(project.imagethumb_url,null,headers))
		{
			yield return www;
			while (!www.isDone)
			{
				yield return null;
			}
			
			try
			{
				var path = PathUnder(Application.persistentDataPath, Application.persistentDataPath + "/"+project.is_free+"~project~" + project.name);
				var exists = Directory.Exists(path);
				if (!exists) Directory.CreateDirectory(path);
                
				var localSavePath = PathUnder(path, path + "/" + project.imagethumb);
				var bytes = www.bytes;
				File.WriteAllBytes(localSavePath, bytes);
				
				project.imagethumb_url = localSavePath;
				project.is_download = "0";
				project.json_360 = string.Empty;

				var tempProject = new ProjectDB
				{
					id = project.id,
					id_int = Convert.ToInt32(project.id),
					name = project.name, 
					description = project.description,
					client_name = project.client_name,
					is_free = project.is_free,
					is_download = project.is_download,
					project_date = project.project_date,
					project_date_string = project.project_date_string,
					image = project.image,
					image_url = project.image_url,
					imagethumb = project.imagethumb,
					imagethumb_url = project.imagethumb_url,
					total_360 = project.total_360,
					json_360 = project.json_360
				};
				tempProject.is_download = "0";
				go.transform.Find("IsDownload").GetComponent<Text>().text = "0";
				
				dbManager.EditProjectImageCover(tempProject);
				
				go.transform.Find("Description/Title").GetComponent<Text>().text = project.name;
				go.transform.Find("Description/Date").GetComponent<Text>().text = project.project_date_string;
			
				var tempDesc = project.description;
				if (tempDesc.Length > 240)
				{
					tempDesc = tempDesc.Substring(0,240);
				}
				var tempArrDesc = tempDesc.Split(new char[]{' '});
				Array.Resize(ref tempArrDesc, tempArrDesc.Length - 1);
				go.transform.Find("Description/SubTitle").GetComponent<Text>().text = string.Join(" ", tempArrDesc) + " ...";
			
				var image = go.transform.Find("Mask/Thumb").GetComponent<Image>();
				StartCoroutine(IEnumeratorSetThumbImage(image, tempProject));
                
				Resources.UnloadUnusedAssets();
				GC.Collect();
				
				// The layout and 360 downloads start only after the cover and thumbnail have been
				// saved.
				CallbackShowListProjectDetail(resListProjectJson);
			}
			catch (Exception e)
			{
				Debug.Log(e.Message+" - "+project.imagethumb_url);
				textInfo.text = e.Message+" - "+project.imagethumb_url;	
				apiConnection.HideLoadingPanel();
				toastManager.ShowToast("error", "Connection lost, please try again");
			}
		}
	}

	/// <summary>
	/// Remembers the row and the action. Confirming then runs ActionFromPanelWarning.
	/// </summary>
	public void ShowPanelWarningUpdate(Text idProject)
	{
		currentTextIdProject = idProject;
		typePanelWarning = "update";
		textTitleWarning.text = "Are you sure to update\nthis project?";
		panelWarning.SetActive(true);
	}
	
	public void ShowPanelWarningDelete(Text idProject)
	{
		currentTextIdProject = idProject;
		typePanelWarning = "delete";
		textTitleWarning.text = "Are you sure to remove content\nfrom this project?";
		panelWarning.SetActive(true);
	}
	
	public void HidePanelWarning()
	{
		panelWarning.SetActive(false);
	}

	/// <summary>
	/// An empty or unknown type does nothing, and the panel is hidden in every case. Delete clears
	/// typePanelWarning, while update keeps it until EditProject360.
	/// </summary>
	public void ActionFromPanelWarning()
	{
		switch (typePanelWarning)
		{
			case "update":
				UpdateProject(currentTextIdProject);
				break;
			case "delete":
				DeleteSpesificProject(currentTextIdProject);
				break;
		}
		
		HidePanelWarning();
	}
}
