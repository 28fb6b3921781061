using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

/// <summary>
/// store ui logic controller
/// </summary>
public class Store : MonoBehaviour
{
    public Sprite storeDefaultbg;

    /// <summary>
    /// page in and out animation root
    /// </summary>
    public GameObject animationRoot;

    /// <summary>
    /// icon of each theme item
    /// </summary>
    public GameObject themeprefab;

    /// <summary>
    /// scroll list root
    /// </summary>
    public GameObject themegrid;

    /// <summary>
    /// shadow of currently focused theme item
    /// </summary>
    public GameObject storehighlight;

    /// <summary>
    /// mask during network connection and file downloading
    /// </summary>
    public GameObject maskPanel;

    /// <summary>
    /// whole store page background
    /// </summary>
    public GameObject storeBGPanel;

    /// <summary>
    /// loading progress indicator
    /// </summary>
    public GameObject loadingPanel;

    /// <summary>
    /// net error message dialog
    /// </summary>
    public GameObject netErrorDlg;

    /// <summary>
    /// download themes progress
    /// </summary>
    public Text loadprogress;

    static public Store store;

    void Start()
    {
        store = this;
        animationRoot.transform.localPosition = new Vector3(0, -1920.0001f);
        animationRoot.transform.DOLocalMoveY(0, ANIMATION_DURATION * 2);   //the store showing up animation

        ShowLoading();  //show the loading panel, get all the themes from the back end

        //start a coroutine to get json data
        StartCoroutine(HTTPClient.GetTheme((model) =>
        {
            HideLoading();  //hide the loading panel

            if (model == null || model.code != 0 || model.data == null || model.data.themes.Length <= 0)
            {
                //if there's something wrong
                ShowNetErrorDialog();   //show a net error dialog
                return;
            }
            StartCoroutine("ShowStoreList", model.data.themes);     //show themes in the grid
            storeBGPanel.SetActive(true);   //show the store background
        }));
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // if you are loading one theme, then you cannot press escape
            if (loadingPanel.activeSelf == true)
            {
                return;
            }
            //if you are in an error dialog, pressing escape will close the dialog
            if (netErrorDlg.activeSelf == true)
            {
                OnDlgCloseClick();  //close error dialog
                return;
            }
            //else, if you are in store, this will close the store
            OnCloseClick();
        }
    }

    private void ShowNetErrorDialog()
    {
        netErrorDlg.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        netErrorDlg.SetActive(true);
        maskPanel.SetActive(true);
        netErrorDlg.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(() =>
        {
            netErrorDlg.transform.DOScale(new Vector3(1f, 1f, 1f), ANIMATION_DURATION);
        });
    }

    public void OnDlgCloseClick()
    {
        netErrorDlg.SetActive(false);
        maskPanel.SetActive(false);
    }

    IEnumerator ShowStoreList(Theme[] themes)
    {
        List<GameObject> themesGameObject = new List<GameObject>();
        for (int i = 0; i < themes.Length; i++)
        {
            GameObject theme = Instantiate(themeprefab, themegrid.transform);
            theme.name = themes[i].thumbnail;
            themesGameObject.Add(theme);
            //force the delegate get the lastest value from the close
            Button themeBtn = theme.GetComponent<Button>();
            string themeId = themes[i].id;
            string themeLink = themes[i].link;
            themeBtn.onClick.AddListener(() =>
            {
                this.OnClick(themeId, themeLink);
                storehighlight.transform.position = theme.transform.position;
                storehighlight.transform.SetParent(theme.transform);
                storehighlight.SetActive(true);
                LevelController.level.SendMessage("PlaySelectAudio");
                AnalyticsHelper.ReportPDEvent("ui_theme_store", "select_theme", themeId);
            });
        }
        yield return null;
        for (int i = 0; i < themes.Length; i++)
        {
            GameObject theme_new = themesGameObject[i];
            theme_new.SendMessage("LoadImage", themes[i].id);
            yield return null;
        }
    }

    /// <summary>
    /// When click a specific theme icon
    /// </summary>
    /// <param name="id">theme's id</param>
    /// <param name="link">theme's link</param>
    public void OnClick(string id, string link)
    {
        //theme is downloaded, simply apply theme
        ShowLoading();  //show the loading panel

        string themesPath = GetImage.getimage.imagePath;
        if (File.Exists(themesPath + "/" + id + "/data.json"))
        {
            HideLoading();  //hide the loading panel
            ChangeThemeImage(themesPath + "/" + id + "/data.json");    
            OnCloseClick();
            LevelController.level.SendMessage("HideThemePanel");
        }
        else
        {
            //theme is not downloaded, then download it
            float beginTime = Time.time;    //get time stamp before downloading
            StartCoroutine(DownZip(link, beginTime, id));
        }
    }

    IEnumerator DownZip(string url, float beginTime, string id)
    {
        WWW www = new WWW(url);
        loadprogress.gameObject.SetActive(true);
        while (!www.isDone)
        {
            loadprogress.text = (int)(www.progress * 100) % 100 + "%";
            yield return null;
        }
        loadprogress.gameObject.SetActive(false);

        float endTime = Time.time;
        float deltaTime = endTime - beginTime;
        string label = null;
        if (deltaTime <= 5)
        {
            label = "<=5";
        }
        else if (deltaTime <= 10)
        {
            label = "5-10";
        }
        else if (deltaTime <= 15)
        {
            label = "10-15";
        }
        else if (deltaTime <= 20)
        {
            label = "15-20";
        }
        else if (deltaTime <= 30)
        {
            label = "20-30";
        }
        else if (deltaTime <= 60)
        {
            label = "30-60";
        }
        else
        {
            label = ">60";
        }

        HideLoading();
        if (string.IsNullOrEmpty(www.error) && SaveZip(id, url, www.bytes, string.Empty)) // succeed
        {
            AnalyticsHelper.ReportPDEvent("ui_theme_store", "download_success", label);
        }
        else
        {
            ShowNetErrorDialog();
            AnalyticsHelper.ReportPDEvent("ui_theme_store", "download_failed", label);
        }
        www.Dispose();
    }
    /// <summary>
    /// change the theme sprite image
    /// </summary>
    /// <param name="jsonpath">path to the downloaded json file</param>
    public void ChangeThemeImage(string jsonpath)
    {
        string jsondata = File.ReadAllText(jsonpath);
        ThemeDetails themeDetails = JsonUtility.FromJson<ThemeDetails>(jsondata);
        int pos = ThemeManager.manager.cardFaceIdList.IndexOf(themeDetails.cardface.id);
        if (pos == -1)
            pos = 0;
        CardThemePanel.cardThemePanel.ChooseCardNoMusic(pos);

        int pos_cardback = ThemeManager.manager.cardBackIdList.IndexOf(themeDetails.cardback.id);
        if (pos_cardback == -1)
            pos_cardback = 0;
        CardBackPanel.cardbackpanel.ChooseCardNoMusic(pos_cardback);

        int pos_bg = ThemeManager.manager.backgroundIdList.IndexOf(themeDetails.bg.id);
        if (pos_bg == -1)
            pos_bg = 0;
        BackgroundThemePanel.backgroundthemepanel.ChooseCardNoMusic(pos_bg);
    }

    //store close button logic
    public void OnCloseClick()
    {
        Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("Store");
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
        LevelController.level.SendMessage("StoreClosed");
    }

    /// <summary>
    /// show loading message
    /// </summary>
    private void ShowLoading()
    {
        maskPanel.SetActive(true);
        loadingPanel.SetActive(true);
    }

    /// <summary>
    /// hide loading message
    /// </summary>
    private void HideLoading()
    {
        maskPanel.SetActive(false);
        loadingPanel.SetActive(false);
    }


    public void IsDownloaded()
    {
        GameObject foundbottom = storehighlight.transform.parent.transform.Find("Bottom").gameObject;
        foundbottom.SetActive(false);
        GameObject founddownload = storehighlight.transform.parent.transform.Find("DownLoad").gameObject;
        founddownload.SetActive(false);
    }


    public bool SaveZip(string ZipID, string url, byte[] ZipByte, string password)
    {
        bool IsSuccess = true;
        FileStream fileStream = null;
        ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInputStream = null;
        ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry = null;
        ZipID = GetImage.getimage.imagePath + "/" + ZipID;

        if (!Directory.Exists(ZipID))
        {
            Directory.CreateDirectory(ZipID);
        }

        try
        {
            Stream sm = new MemoryStream(ZipByte);
            zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(sm);
            if (!string.IsNullOrEmpty(password))
            {
                zipInputStream.Password = password;//解密密码
            }
            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
            {
                if (!string.IsNullOrEmpty(zipEntry.Name))
                {
                    string fileName = Path.Combine(ZipID, zipEntry.Name);


                    fileName = fileName.Replace('\\', '/');//更换文件分隔符
                    if (!IsInsideFolder(ZipID, fileName))
                    {
                        continue;
                    }
                    if (fileName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(fileName);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    fileStream = File.Create(fileName);
                    int size = 2048;
                    byte[] data = new byte[size];
                    while (true)
                    {
                        size = zipInputStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            fileStream.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    fileStream.Close();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
            IsSuccess = false;
        }
        finally
        {
            ///释放
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
            if (zipInputStream != null)
            {
                zipInputStream.Close();
                zipInputStream.Dispose();
            }
            if (zipEntry != null)
            {
                zipEntry = null;
            }
            System.GC.Collect();
            System.GC.Collect(1);
        }
        if (IsSuccess)
            StartCoroutine(GetImage.getimage.ParseThemeFiles(ZipID));
        else
            Directory.Delete(ZipID, true);
        return IsSuccess;
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, System.StringComparison.Ordinal);
    }
    const float ANIMATION_DURATION = 0.2f;
}
