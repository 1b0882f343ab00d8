/*
 * Decides whether the app itself or its Lua and bundle data need updating, then downloads and
 * installs what is needed before switching to the AppRun state. OnEnter reads the channel data and
 * the stored svn number. It then either goes straight to AppRun or runs HotUpdateHandle. The
 * version checks choose an AppVersionState, and AppVersionStateHandle turns that state into a
 * prompt or a state change. A hot update builds downloadList, removeList and downloadTotalSize
 * from the Lua and bundle version lists, compared against localFileData. DownLoadRes and
 * FinishOneRes then fetch one file at a time and persist localFileData after each file.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Telvirex;
using Telvirex.Net;
using LuaFramework;



public sealed class AppUpdateState : FriendPokerFSMState
{
    enum FileType
    {
        Resource = 1,
        Lua = 2,
    }

    /// <summary>
    /// One entry of the download or removal list; removal entries fill only name, type and
    /// localPath.
    /// </summary>
    sealed class FileStruct
    {
        public string name;
        public FileType type;
        public float size;
        public string md5;
        public string serverPath;
        public string localPath;

        public static FileStruct CreateDownloadFile(string name,FileType type, float size, string md5, string serverPath,string localPath)
        {
            FileStruct file = new FileStruct();
            file.name = name;
            file.type = type;
            file.size = size;
            file.md5 = md5;
            file.serverPath = serverPath;
            file.localPath = localPath;
            return file;
        }

        public static FileStruct CreateRemoveFile(string name,FileType type ,string path)
        {
            FileStruct file = new FileStruct();
            file.name = name;
            file.type = type;
            file.localPath = path;
            return file;
        }
    }

    /// <summary>
    /// Filled by CheckLuaInfo and CheckResInfo and consumed in order by DownLoadRes through
    /// mDownloadResIndex.
    /// </summary>
    List<FileStruct> downloadList = new List<FileStruct>();
    List<FileStruct> removeList = new List<FileStruct>();
    private int mDownloadResIndex = 0;

    /// <summary>
    /// Maps each Lua file or bundle name to the md5 or version last installed; read by
    /// ReadLocalVersion and written back after every finished download.
    /// </summary>
    private Dictionary<string, string> localFileData = new Dictionary<string, string>();

    /// <summary>
    /// 资源总大小
    /// </summary>
    float downloadTotalSize = 0;

    /// <summary>
    /// 强制更新
    /// </summary>
    private bool mustUpdate;

    public AppUpdateState() :base((uint)GameStateType.AppUpdate, "AppUpdate")
    {
    }

    public override void Update(float deltaTime, float unscaleTime)
    {
    }

    public override void OnEnter(FriendPokerFSMState pre)
    {
        AppData.ChannelData = JsonConvert.DeserializeObject<LocalChannelData>(ResourceManager.LoadTextAsset("Data/Channel"));

        // The svn number stored by UpdateRecord on an earlier run replaces the one from the
        // channel file.
        AppData.ChannelData.Svn = PersistentDataMgr.GetInt(PokerConst.SvnVersionKey, 0);
        UnityEngine.Debug.LogWarning(string.Format("热更信息 channel:{0} version:{1}brankch:{2} svn:{3}  LuaSvnVersion:{4} ",AppData.ChannelData.ChannelID, AppData.ChannelData.Version, AppData.ChannelData.Branch, AppData.ChannelData.Svn.ToString(), AppData.ChannelData.LuaSvnVersion));

        string useCSharpHotUpdateValue = PersistentDataMgr.GetString(PokerConst.UseLuaHotUpdateKey, string.Empty);
        // Any stored non-empty value skips hot updating entirely and goes straight to AppRun.
        if (useCSharpHotUpdateValue == string.Empty)
        {
            CoroutineManager.Instance.StartCoroutine(HotUpdateHandle());
        }
        else
        {
            PokerClient.Instance.ChangeState((uint)GameStateType.AppRun);
        }
    }
    public override void OnLeave(FriendPokerFSMState next)
    {
    }

    /// <summary>
    /// Treats distance/time as megabytes per second. For example, 3 over 2 gives 1.5, shown as
    /// "1.5MB/s" (truncated to one decimal), and 0.5 gives "512KB/s". Values at or below 0.001 fall
    /// through to bytes.
    /// </summary>
    public static string TransformNetSpeedStr(float distance, float time)
    {
        string speedStr = string.Empty;
        float fSpeed = distance / time;
        if (fSpeed > 1)
        {
            speedStr = string.Format("{0}MB/s", ((int)(fSpeed * 10)) / 10f);
        }
        else if (fSpeed > 0.001f)
        {
            speedStr = string.Format("{0}KB/s", (int)(fSpeed * 1024));
        }
        else
        {
            speedStr = string.Format("{0}B/s", (int)(fSpeed * 1024 * 1024));
        }

        return speedStr;
    }

    IEnumerator HotUpdateHandle()
    {
        AppVersionState versionState = CheckGameVersion();

        AppVersionStateHandle(versionState);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// CompareVersion is read here as -1 when the app version is lower and 1 when it is higher. The
    /// minimum version is tested first. For example, with app 1.2, minimum 1.3 and server 1.4, the
    /// result is MustUpdateAPP. App 1.3 gives HaveNewerApp and app 1.5 gives NotHotUpdate. Only an
    /// equal version reaches the data check.
    /// </summary>
    AppVersionState CheckGameVersion()
    {
        if (CommonUtils.CompareVersion(AppData.ChannelData.Version, AppData.HotUpdateData.MinVersion) == -1)
        {
            return AppVersionState.MustUpdateAPP;
        }
        else if (CommonUtils.CompareVersion(AppData.ChannelData.Version, AppData.HotUpdateData.Version) == -1)
        {
            return AppVersionState.HaveNewerApp;
        }
        else if (CommonUtils.CompareVersion(AppData.ChannelData.Version, AppData.HotUpdateData.Version) == 1)
        {
            return AppVersionState.NotHotUpdate;
        }
        return CheckDataVersion();
    }

    /// <summary>
    /// With minimum svn 100 and server svn 130, a local 120 gives HaveNewerData. Local 90 or 140
    /// gives MustHotUpdateData, and local 130 gives NotHotUpdate.
    /// </summary>
    AppVersionState CheckDataVersion()
    {
        if (AppData.ChannelData.Svn == AppData.HotUpdateData.SvnVersion)
            return AppVersionState.NotHotUpdate;

        if (AppData.ChannelData.Svn < AppData.HotUpdateData.MinSvnVersion ||
            AppData.ChannelData.Svn > AppData.HotUpdateData.SvnVersion)
        {
            return AppVersionState.MustHotUpdateData;
        }
        return AppVersionState.HaveNewerData; ;
    }

    void AppVersionStateHandle(AppVersionState versionState)
    {
        switch (versionState)
        {
            case AppVersionState.MustUpdateAPP:
                AskDownloadNewApp(true,delegate() { Application.Quit(); Debug.LogWarning("Quit!"); });
                break;
            case AppVersionState.HaveNewerApp:
                // Skipping an optional app update still runs the data check, so a pending hot
                // update is offered afterwards.
                AskDownloadNewApp(false,delegate() { AppVersionStateHandle(CheckDataVersion()); });
                break;
            case AppVersionState.MustHotUpdateData:
                CoroutineManager.Instance.StartCoroutine(AskHotUpdate(true));
                break;
            case AppVersionState.HaveNewerData:
                CoroutineManager.Instance.StartCoroutine(AskHotUpdate(false));
                break;
            case AppVersionState.NotHotUpdate:
                PokerClient.Instance.ChangeState((uint)GameStateType.AppRun);
                break;
        }
    }


    /// <summary>
    /// ReadLocalVersion must run before the downloads because both checks compare against
    /// localFileData. The bundle list is requested only inside the Lua callback, so CheckResInfo,
    /// and through it CheckDownload, sees a downloadTotalSize that already includes the Lua files.
    /// </summary>
    IEnumerator AskHotUpdate(bool _mustUpdate)
    {
        mustUpdate = _mustUpdate;
        string luaInfoUrl = AppData.HotUpdateData.GetLuaPath() + PokerConst.LuaVersionFileName;
        string resInfoUrl = string.Format("{0}{1}.zip",AppData.HotUpdateData.GetBundlePath(), PokerConst.ServerInfoBundleName);

        ReadLocalVersion();

        //下载服务器Lua/BundleVerion.txt
        yield return CoroutineManager.Instance.StartCoroutine(PokerClient.Instance.ReLoadRes(luaInfoUrl, null, delegate (WWW www, Dictionary<string, object> arg2)
        {
            CheckLuaInfo(www.text);

            //下载服务器资源包/BundleVersion.txt
            CoroutineManager.Instance.StartCoroutine(PokerClient.Instance.ReLoadRes(resInfoUrl, new Dictionary<string, object>(), CheckResInfo));
        }));
    }
    /// <summary>
    /// A missing file, an empty file and a readable file all leave localFileData non-null. In the
    /// first two cases it is an empty dictionary, so every server entry counts as new.
    /// </summary>
    private void ReadLocalVersion()
    {
        string fromPath = Util.GetUnityBundleLocalPath(PokerConst.LocalFileVersionName);
        if (File.Exists(fromPath))
        {
            string content = null;
            content = File.ReadAllText(fromPath);
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("ReadLocalVersion 读取本地bundle版本内容为空！！");
                localFileData = new Dictionary<string, string>();
            }
            else
            {
                localFileData = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("[CopyRawAssetToPath] 找不到当前源文件({0})，复制失败", fromPath));
            localFileData = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Called after each file, so a later run reloads the entries already installed and does not
    /// fetch them again.
    /// </summary>
    public void SaveLocalVersion()
    {
        string toPath = Util.GetUnityBundleLocalPath(PokerConst.LocalFileVersionName);
        File.WriteAllText(toPath, JsonConvert.SerializeObject(localFileData));
    }

    /// <summary>
    /// 检查Lua信息
    /// </summary>
    /// <param name="content"></param>
    void CheckLuaInfo(string content)
    {
        // Lua entries get an empty localPath because FinishOneRes extracts them into the Lua
        // directory by type. Sizes are parsed with the invariant culture, so "1.5" reads the same
        // on any device locale.
        List<FileVersionStruct> fileList = JsonConvert.DeserializeObject<List<FileVersionStruct>>(content);

        //检查下载
        for (int i = 0; i < fileList.Count; i++)
        {
            FileVersionStruct fileData = fileList[i];
            if (!localFileData.ContainsKey(fileData.name) || localFileData[fileData.name] != fileData.md5)
            {
                downloadList.Add(FileStruct.CreateDownloadFile(fileData.name, FileType.Lua, float.Parse(fileData.size, CultureInfo.InvariantCulture),fileData.md5, AppData.HotUpdateData.GetLuaPath() + fileData.name + ".zip", string.Empty));
                downloadTotalSize += float.Parse(fileData.size, CultureInfo.InvariantCulture);
            }
        }
        Debug.LogWarning(string.Format("更新大小 +Lua:{0}", downloadTotalSize));
    }

    /// <summary>
    /// 检查资源信息，服务器上已经解压好的
    /// </summary>
    /// <param name="www"></param>
    /// <param name="args"></param>
    void CheckResInfo(WWW www,Dictionary<string ,object> args)
    {
        // The server info archive is extracted into the bundle directory first, because the next
        // line loads the server info bundle from there.
        ZipUtils.DecompressFileGZipBytes(www.bytes, Util.BundleDirectory);
        string content = ResourceManager.LoadTextAssetBundle(Util.GetBundleLocalPathByName(PokerConst.ServerInfoBundleName),"BundleVersion");

        Dictionary<string, string> serverMap = Util.GetMapByXml(content, "Asset", "Version");
        Dictionary<string, string> serverSizeMap = Util.GetMapByXml(content, "Asset", "size");

        Dictionary<string, string> localResMap = new Dictionary<string, string>();
        string localFilePath = Util.GetBundleLocalPathByName(PokerConst.LocalInfoBundleName);
        // Removal candidates exist only when a local info bundle exists: every local asset name
        // the server no longer lists is queued for deletion.
        if (File.Exists(localFilePath))
        {
            string localContent = ResourceManager.LoadTextAssetBundle(localFilePath, "BundleVersion");
            localResMap = Util.GetMapByXml(localContent, "Asset", "Version");

            //删除列表
            foreach (KeyValuePair<string, string> kv in localResMap)
            {
                if (!serverMap.ContainsKey(kv.Key))
                {
                    //删除
                    removeList.Add(FileStruct.CreateRemoveFile(kv.Key,FileType.Resource, Util.GetBundleLocalPathByName(kv.Key)));
                }
            }
        }
        //下载列表
        string size = string.Empty;
        foreach (KeyValuePair<string, string> kv in serverMap)
        {
            //不在本地，或者本地版本不一致
            if (!localFileData.ContainsKey(kv.Key) || localFileData[kv.Key] != kv.Value)
            {
                float fileSize = float.Parse(serverSizeMap.TryGetValue(kv.Key, out size) ? size : "0", CultureInfo.InvariantCulture);
                //下载
                downloadList.Add(FileStruct.CreateDownloadFile(kv.Key, FileType.Resource, fileSize, kv.Value, AppData.HotUpdateData.GetBundlePath() + kv.Key + ".zip", Util.GetBundleLocalPathByName(kv.Key)));
                downloadTotalSize+= fileSize;
            }
        }
        Debug.LogWarning(string.Format("更新大小 +Lua +Res:{0}", downloadTotalSize));
        CheckDownload();
    }

    /// <summary>
    /// With nothing to download, the new svn is recorded at once. Otherwise the download starts
    /// without asking only on a local-area connection. On other networks the user sees the size and
    /// can decline, which quits when the update is forced and otherwise enters AppRun.
    /// </summary>
    void CheckDownload()
    {
        if (downloadTotalSize > 0)
        {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                CoroutineManager.Instance.StartCoroutine(HotUpdateDownLoad());
            }
            else
            {

                string cancelText = mustUpdate ? Localizable.ExitGame : Localizable.Skip;
                TipsManager.Instance.Push(
                    "update",
                    Localizable.GetHotUpgradeTips(downloadTotalSize.ToString("0.00")),
                    delegate () { CoroutineManager.Instance.StartCoroutine(HotUpdateDownLoad()); },
                    delegate ()
                    {
                        if (mustUpdate)
                        {
                            Application.Quit();
                        }
                        else
                        {
                            PokerClient.Instance.ChangeState((uint)GameStateType.AppRun);
                        }
                    },
                    Localizable.Update,
                    cancelText
                    );
            }
        }
        else
        {
            UpdateRecord();
            AppVersionStateHandle(AppVersionState.NotHotUpdate);
        }
    }

    private IEnumerator HotUpdateDownLoad()
    {
        // A negative progress hides the progress bar in LoadingView.
        PokerClient.UpdateProgress(Localizable.GetGameStateStr(GameStateType.AppUpdate), -1);

        // Set to -1 because DownLoadRes increments before reading, so the first file fetched is
        // index 0.
        mDownloadResIndex = -1;
        yield return CoroutineManager.Instance.StartCoroutine(DownLoadRes());
    }

    /// <summary>
    /// 1.逐个下载服务器资源包
    /// 2.下载完立刻解压替换本地的资源
    /// </summary>
    /// <returns></returns>
    private IEnumerator DownLoadRes()
    {
        mDownloadResIndex++;

        if (mDownloadResIndex < downloadList.Count)
        {
            FileStruct file = downloadList[mDownloadResIndex];

            yield return CoroutineManager.Instance.StartCoroutine(PokerClient.Instance.ReLoadRes(file.serverPath, null, FinishOneRes, null, file.size, downloadTotalSize));
        }
        else
        {
            DelBundle();
            MoveServerInfoBundld();
            UpdateRecord();
            PokerClient.Instance.ChangeState((uint)GameStateType.AppRun);
        }
    }

    /// <summary>
    /// mDownloadResIndex still points at the file just fetched, because it only advances in the
    /// next DownLoadRes call.
    /// </summary>
    void FinishOneRes(WWW www, Dictionary<string, object> args)
    {
        FileStruct file = downloadList[mDownloadResIndex];
        if (file.type == FileType.Lua)
        {
            ZipUtils.DecompressFileGZipBytes(www.bytes, Util.LuaDirectory);
        }
        else if (file.type == FileType.Resource)
        {
            ZipUtils.DecompressFileGZipBytes(www.bytes, Util.BundleDirectory);
        }

        if (localFileData.ContainsKey(file.name))
        {
            localFileData[file.name] = file.md5;
        }
        else
        {
            localFileData.Add(file.name, file.md5);
        }

        SaveLocalVersion();

        // Starting the next step here continues the download chain.
        CoroutineManager.Instance.StartCoroutine(DownLoadRes());
    }

    private void DelBundle()
    {
        if (removeList.Count>0)
        {
            foreach(var f in removeList)
            {
                if (File.Exists(f.localPath))
                {
                    File.Delete(f.localPath);
                }
            }
        }
    }

    /// <summary>
    /// The old local info bundle is deleted first because File.Move fails when the destination
    /// exists. The renamed file is what the next CheckResInfo uses to build the removal list.
    /// </summary>
    private void MoveServerInfoBundld()
    {
        string localInfo = Util.GetBundleLocalPathByName(PokerConst.LocalInfoBundleName);
        if (File.Exists(localInfo))
        {
            File.Delete(localInfo);
        }

        File.Move(Util.GetBundleLocalPathByName(PokerConst.ServerInfoBundleName), localInfo);
    }

    /// <summary>
    /// 记录当前资源SVN版本
    /// </summary>
    void UpdateRecord()
    {
        if (AppData.HotUpdateData != null)
            PersistentDataMgr.SetInt(PokerConst.SvnVersionKey, AppData.HotUpdateData.SvnVersion);
    }

    /// <summary>
    /// cancelEvent is both the first prompt's cancel action and, on Android mobile data, the
    /// decline action of the second prompt when the update is optional.
    /// </summary>
    void AskDownloadNewApp(bool mustUpdate, System.Action cancelEvent)
    {
        string cancelText = mustUpdate ? Localizable.ExitGame : Localizable.Skip;

        TipsManager.Instance.Push(
            "UpdateApp",
            Localizable.NewVersionApp,
            delegate()
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL(AppData.HotUpdateData.DownLoadURL);
                    Application.Quit();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    // On mobile data a second prompt asks before downloading; otherwise the
                    // package downloads straight away.
                    if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        TipsManager.Instance.Push("update", Localizable.DownLoadTips, DownloadApk, delegate ()
                        {
                            if (mustUpdate)
                            {
                                Application.Quit();
                            }
                            else
                            {
                                cancelEvent();
                            }
                        }, Localizable.UseFlow, string.Empty);

                    }
                    else
                    {
                        DownloadApp(AppData.HotUpdateData.DownLoadURL);
                    }
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    // This prompt has no confirm action, so TipsView shows a single button and
                    // TipsData.ConfirmHandler runs this cancel delegate, which opens the link and
                    // quits.
                    TipsManager.Instance.Push(
                        "PCUpdate",
                        Localizable.PCConnectAdministrator,
                        null,
                        delegate()
                        {
                            Application.OpenURL(AppData.HotUpdateData.DownLoadURL);
                            Application.Quit();
                        },
                        string.Empty,
                        string.Empty);
                }
            },
            cancelEvent,
            Localizable.GoDownLoad,
            cancelText);
    }

    private void DownloadApk()
    {
        DownloadApp(AppData.HotUpdateData.DownLoadURL);
    }

    /// <summary>
    /// A blocking request is made first only to read ContentLength. The size in megabytes is then
    /// passed to ReLoadRes as both the file size and the total.
    /// </summary>
    public void DownloadApp(string url)
    {
        PokerClient.UpdateProgress(string.Empty, -1);

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);//创建连接
        long size;
        using (WebResponse response = webRequest.GetResponse())
        {
            size = response.ContentLength;//获得文件大小
        }
        float sizeM = size * 1.0f / 1024 / 1024;
        CoroutineManager.AddCoroutine(PokerClient.Instance.ReLoadRes(url, null, OnFinishApk, null, sizeM, sizeM));
    }

    void OnFinishApk(WWW www , Dictionary<string ,object> args)
    {
        // The saved file keeps the last path segment of the URL, and FileInfo.Directory.Create
        // makes the apk folder if it is missing.
        string fileName = www.url.Substring(www.url.LastIndexOf("/") + 1);
        string path = Application.persistentDataPath + "/apk/" + fileName;
        FileInfo info = new FileInfo(path);
        info.Directory.Create();
        File.WriteAllBytes(path, www.bytes);
        Application.Quit();
        NativeToolkit.Instance.InstallApk(path);
    }

    /// <summary>
    /// Expects a whole percentage string; "100" becomes 1 and quits.
    /// </summary>
    void DownloadAppHandler(string progress)
    {
        float value = int.Parse(progress) / 100.0f;
        if (value == 1) Application.Quit();
    }
}
