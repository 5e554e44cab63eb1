/*
 * Runs at startup to bring the local AssetBundles up to date before loading the start scene. Start
 * seeds or refreshes the persistent manifest and version file from the streaming folder.
 * step2_check_version then compares against the server and either proceeds, demands an app update
 * or fetches the server manifest. step3_update_asset downloads changed bundles on a background
 * thread, and step4_update_config saves the merged manifest. Every step reports failure through
 * errorCode, which the IE_Update coroutine polls in order to call ShowError, and ShowError retries
 * or shows a tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TTUpgrade : MonoBehaviour {
    public bool ignoreUpdate = true; //是否直接跳过更新
    public GameObject tip_upgradeApp;
    public GameObject tip_timeout;

    void Start() {
        progressBar.gameObject.SetActive(false);
        svrVersion = null;
        curVersion = null;
        curList = null;
        svrList = null;
        dicCur = new Dictionary<string, TTAssetAB>();
        TinyTeam.Debuger.TTDebuger.EnableLog = false;
        // The error watcher starts before any step runs, so an error set by a later step is picked
        // up the next frame.
        StartCoroutine("IE_Update");
        //本地存储路径
        path = TTLoadHelp.GetAbPath(false);
        Debug.Log(path);
        //创建目录
        if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
        //如果本地没有版本文件 则进行初始释放
        if (!File.Exists(path + "/version.bytes")) {
            //初始化释放资源
            byte[] bytes = TTLoadHelp.GetWWWFile("_assets.bytes");
            // First run: seed the persistent folder with the bundled manifest and version file.
            File.WriteAllBytes(path + "/_assets.bytes", bytes);
            bytes = TTLoadHelp.GetWWWFile("version.bytes");
            File.WriteAllBytes(path + "/version.bytes", bytes);
        }
        byte[] localVersionBytes = File.ReadAllBytes(path + "/version.bytes");
        TTAssetVersion localVersion = (TTAssetVersion)EasySerializer.DeserializeObjectFromFile(localVersionBytes);
        byte[] svrVersionBytes = TTLoadHelp.GetWWWFile("version.bytes");
        TTAssetVersion streamVersion = (TTAssetVersion)EasySerializer.DeserializeObjectFromFile(svrVersionBytes);
        //覆盖安装时 更新将初始化的资源
        if (streamVersion.app > localVersion.app || streamVersion.asset > localVersion.asset) {
            //初始化释放资源
            byte[] bytes = TTLoadHelp.GetWWWFile("_assets.bytes");
            File.WriteAllBytes(path + "/_assets.bytes", bytes);
            File.WriteAllBytes(path + "/version.bytes", svrVersionBytes);
            localVersion = streamVersion;
        }
        curVersion = localVersion;
        

        step2_check_version();
    }

    void step2_check_version() {

        // ignoreUpdate defaults to true, which skips the server check and goes straight to the
        // start scene.
        if (ignoreUpdate) {
            //直接跳过更新步骤
            step5_load_start();
            return;
        }
        //版本检查
        string versionUrl = curVersion.url + symbol + "version_test.json";
        string msg = TTHttp.Instance.HttpGet(versionUrl);
        print("msg:" + msg);
        // An empty reply sets error 21; no further step runs, and the watcher reacts next frame.
        if (string.IsNullOrEmpty(msg)) {
            errorCode = 21;
            return;
        }

        svrVersion = new TTAssetVersion();
        svrVersion.FromJson(msg);
        Debug.Log("curAppVersion:" + curVersion.app);
        Debug.Log("svrAppVersion:" + svrVersion.app);
        Debug.Log("curAssetVersion:" + curVersion.asset);
        Debug.Log("svrAssetVersion:" + svrVersion.asset);
        Debug.Log("svrappurl:" + svrVersion.appurl);
        Debug.Log("svrReviewVersion:" + svrVersion.review);

        // The review flag is set when the server's review value equals the local app version.
        if (svrVersion.review == curVersion.app) {
            TTUtil.isReview = true;
        }
        FieldInfo[] svrFields = svrVersion.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        foreach (var item in svrFields) {
            var key = item.Name;
            var value = item.GetValue(svrVersion);
            // Existing keys are kept, so on retries the first values stay in place.
            if (!TTUtil.versionInfoDic.ContainsKey(key)) {
                TTUtil.versionInfoDic.Add(key, value);
            }
        }
        FieldInfo[] fields = curVersion.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        foreach (var item in fields) {
            var key = item.Name;
            var value = item.GetValue(curVersion);
            if (!TTUtil.localVersionInfoDic.ContainsKey(key)) {
                TTUtil.localVersionInfoDic.Add(key,value);
            }
            Debug.Log(key + ":" + value);
        }

        appurl = svrVersion.appurl;

        //客户端检测版本更新 app大于客户端现有版本
        print("我的版本:" + Application.version);
        // Only the first two parts of the app version are compared. Example: "1.2.7" becomes 1.2,
        // so server app 1.3 gives error 22. Parts are compared as a decimal, so "1.10" reads as
        // 1.1.
        if (svrVersion.app > double.Parse(string.Join(".", Application.version.Split('.').Take(2)), CultureInfo.InvariantCulture)) {
            Debug.Log("need upgrade app");
            TTUtil.currentVersion = curVersion.asset;
            TTUtil.appVersion = curVersion.app;
            errorCode = 22; //强制下载客户端  
        } else if (svrVersion.asset > curVersion.asset) {
            TTUtil.currentVersion = svrVersion.asset;
            TTUtil.appVersion = curVersion.app;
            Debug.Log("need upgrade assets");
            // Example: server asset version 7 gives url/test_7/_assets.bytes.
            string assetUrl = svrVersion.url + symbol +"test_"+ svrVersion.asset + symbol +"_assets.bytes";
            //可以升级
            TTHttp.Instance.YieldGetByte(assetUrl,(byte[] txt) => {
                if (txt == null || txt.Length == 0) {
                    errorCode = 23; return;
                }
                svrList = EasySerializer.DeserializeObjectFromFile(txt) as List<TTAssetAB>;
                StartCoroutine("step3_update_asset");
            });
        } else {
            Debug.Log("there is nothing to upgrade");
            TTUtil.currentVersion = curVersion.asset;
            TTUtil.appVersion = curVersion.app;
            step5_load_start();
        }

    }

    TTAssetVersion curVersion;
    TTAssetVersion svrVersion;
    List<TTAssetAB> curList;
    List<TTAssetAB> svrList;
    Dictionary<string, TTAssetAB> dicCur = new Dictionary<string, TTAssetAB>();
    string symbol = "/";
    string path;
    int errorCode = 0; //0 未出错 21 连接不上服务器 22必须更新 23获得资源列表错误 31资源下载错误
    string appurl;
    /// <summary>
    /// Counts retries in ShowError; TipConnect reruns Start without resetting it.
    /// </summary>
    int tryTimes;

    IEnumerator step3_update_asset() {
        //本地资源列表
        curList = EasySerializer.DeserializeObjectFromFile(File.ReadAllBytes(path + "/_assets.bytes")) as List<TTAssetAB>;
        //资源名必须位于本地存储目录内
        for (int i = 0; i < svrList.Count; i++) {
            // Every server bundle name must resolve inside the local folder. One empty name, or
            // one like "../x", rejects the whole list with error 23 before anything is downloaded.
            if (string.IsNullOrEmpty(svrList[i].ab) || !IsInsidePath(path + symbol + svrList[i].ab + ".ab")) {
                errorCode = 23;
                yield break;
            }
        }
        //需要更新的列表
        List<TTAssetAB> listUp = new List<TTAssetAB>();
        //旧资源MAP化
        dicCur.Clear();
        for (int i = 0; i < curList.Count; i++) {
            // Add throws if the local manifest repeats a name.
            dicCur.Add(curList[i].ab, curList[i]);
        }
        //对比新旧资源
        for (int i = 0; i < svrList.Count; i++) {
            string _ab = svrList[i].ab;
            uint _crc = svrList[i].crc;
            TTAssetAB temp;
            bool ret = dicCur.TryGetValue(_ab, out temp);
            if (!ret) {
                //本地缺少的资源
                svrList[i].stream = false;
                dicCur.Add(svrList[i].ab, svrList[i]);
                listUp.Add(svrList[i]);
            } else {
                if (temp.crc != _crc) {
                    //CRC不符
                    svrList[i].stream = false;
                    dicCur[svrList[i].ab] = svrList[i];
                    // A changed bundle is downloaded only if the local file is missing or its CRC
                    // differs, so files completed by an earlier interrupted attempt are not
                    // fetched again. Bundles whose CRC matches keep their local entry, and local
                    // bundles absent from the server list stay in dicCur.
                    if (!File.Exists(path + symbol + _ab + ".ab")) {
                        listUp.Add(svrList[i]);
                    } else {
                        if (Crc32.GetFileCRC32(path + symbol + _ab + ".ab") != _crc) {
                            listUp.Add(svrList[i]);
                        }
                    }
                }

            }

        }

        // Nothing to download, so the merged manifest and server version are saved at once.
        if (listUp.Count == 0) { step4_update_config(); yield break; }
        Debug.Log("============ 资源更新列表 ============");
        for (int i = 0; i < listUp.Count; i++) {
            Debug.Log("-- " + i +" -- : "+ listUp[i].ab);
        }
        int curCount = 0;
        int totalCount = listUp.Count;
        //插入AB包
        long curSize = 0;
        long totalSize = 0;
        // Called by the downloader with byte counts; the values only feed the log line below.
        Action<long, long, bool> process = (long _curSize, long _totalSize, bool _result) => {
            curSize = _curSize;
            totalSize = _totalSize;
        };

        TTDownload down = new TTDownload();
        down.process = process;
        // Downloads one file at a time, checks each file's CRC and publishes progress through
        // curCount. The first failure sets error 31 and stops the remaining downloads.
        thread = new Thread(() => {
            for (int i = 0; i < totalCount; i++) {
                bool result = down.DownloadFile(svrVersion.url + symbol +"test_"+ svrVersion.asset + symbol + listUp[i].ab + ".ab", path + "/" + listUp[i].ab + ".ab");
                if (result && Crc32.GetFileCRC32(path + "/" + listUp[i].ab + ".ab") != listUp[i].crc) {
                    result = false;
                }
                TinyTeam.Debuger.TTDebuger.Log("download asset:" + listUp[i].ab + "  result:" + result);
                if (result) {
                    curCount = i + 1;
                } else {
                    errorCode = 31; break;
                }
            }
            TinyTeam.Debuger.TTDebuger.Log("update asset over");
        });
        thread.Start();
        yield return null;

        // The loop ends when the thread reports an error, which the watcher then handles, or when
        // every file is done.
        while (errorCode == 0) {
            // curCount > 0 keeps an unstarted run from counting as finished.
            if (curCount == totalCount && curCount > 0) { step4_update_config(); break; }
            //直接显示进度条 按文件算的
            if (progressBar != null) {
                progressBar.gameObject.SetActive(true);
                // Shows the file in progress, not the files completed. Example: 2 of 5 done shows
                // 3/5, that is 0.6.
                progressBar.value = (float)(curCount + 1) / totalCount;
            }
            if (bar_txt != null) {
                bar_txt.text = string.Format("正在更新,下载文件{0}/{1}", curCount + 1, totalCount);
            }
            Debug.Log(string.Format("正在下载文件{0}/{1}，下载进度{2}/{3}", curCount + 1, totalCount, curSize, totalSize));
            yield return null;
        }
    }

    public Slider progressBar;
    public Text bar_txt;

    private bool IsInsidePath(string file) {
        // The trailing separator stops a sibling such as path + "abc" from matching path + "ab".
        // The comparison is ordinal and case-sensitive.
        string root = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        return Path.GetFullPath(file).StartsWith(root, StringComparison.Ordinal);
    }

    void step4_update_config() {
        //临时检测
        List<TTAssetAB> temp = new List<TTAssetAB>();
        // Saves the merged entries, old and new. The version file then holds the server version,
        // which the next Start compares against.
        foreach (var kv in dicCur) {
            temp.Add(kv.Value);
        }
        Debug.Log("============ temp!!!! =============");
        foreach (var o in temp) {
            Debug.Log("ab:" + o.ab + " stream:" + o.stream);
        }
        Debug.Log("============ temp over!!!! =============");
        //保存好的manifest
        EasySerializer.SerializeObjectToFile(temp, path + "/_assets.bytes");
        //保存好的版本信息
        EasySerializer.SerializeObjectToFile(svrVersion, path + "/version.bytes");
        step5_load_start();
    }

    void step5_load_start() {
        SceneManager.LoadScene("start");
    }

    IEnumerator IE_Update() {
        // Polls every frame, handles the first error once and then ends; ShowError restarts it on
        // retry.
        while (errorCode == 0) {
            yield return null;
        }
        ShowError();
    }

    Thread thread = null;
    void OnDestroy() {
        // Stops the download thread if this object is destroyed while it runs.
        if (thread != null && thread.IsAlive) {
            thread.Abort();
        }
    }

    private void ShowError() {
        Debug.Log("upgrade get error:"+ errorCode);
        // Any error other than 22 is retried up to 3 times. Each retry sleeps one second on the
        // main thread, clears the error, restarts the watcher and reruns the version check, not
        // Start. Error 22, or an error after the last retry, shows a tip instead.
        if (errorCode != 22 && tryTimes < 3) {
            tryTimes++;
            Thread.Sleep(1000);
            errorCode = 0;
            StartCoroutine("IE_Update");
            step2_check_version();
        } else {
            if (errorCode == 21) {
                tip_timeout.SetActive(true);
            } else if (errorCode == 22) {
                tip_upgradeApp.SetActive(true);
            } else if (errorCode == 23) {
                tip_timeout.SetActive(true);
            } else if (errorCode == 31) {
                tip_timeout.SetActive(true);
            }
        }
    }

    public void TipConnect() {
        tip_timeout.SetActive(false);
        tip_upgradeApp.SetActive(false);
        errorCode = 0;
        // Reruns the whole startup, which starts a fresh watcher; the previous one has already
        // ended.
        Start();
    }

    public void TipQuit() {
        tip_timeout.SetActive(false);
        tip_upgradeApp.SetActive(false);
        Application.Quit();
    }

    public void DownloadNewApp() {
        tip_timeout.SetActive(false);
        tip_upgradeApp.SetActive(false);
        Application.OpenURL(appurl);
    }

    public void RefuseUpdate() {
        tip_timeout.SetActive(false);
        tip_upgradeApp.SetActive(false);
        // Continues to the start scene without updating, even after a required app update.
        step5_load_start();
    }
}
