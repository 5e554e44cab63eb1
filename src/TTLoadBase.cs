/*
 * Loads AssetBundles from the streaming or persistent folder, using a manifest read at startup to
 * find each bundle's folder and dependencies, and caches loaded bundles by name. The synchronous
 * path runs LoadAsset, then LoadBundle, then LoadDependencies, which walks GetDepend recursively
 * so dependencies are loaded before the bundle itself. The asynchronous path creates an
 * AssetBundleOperation per missing bundle; its coroutine waits until no download of the same name
 * is in flight, fewer than 50 downloads run and every dependency is cached. Separately, AddMark
 * records objects that use a bundle, and Update periodically unloads bundles whose recorded
 * objects have all been destroyed.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TinyTeam.Debuger;
using UnityEngine;
using UnityEngine.UI;

public class TTLoadBase : TTSingleton<TTLoadBase> {
    /// <summary>
    /// Manifest entries keyed by bundle name; each entry supplies its dependency names and whether
    /// the bundle sits in the streaming folder.
    /// </summary>
    protected Dictionary<string, TTAssetAB> assetInfo = new Dictionary<string, TTAssetAB>();
    protected Dictionary<string, AssetBundle> cachedBundle = new Dictionary<string, AssetBundle>(); //加载资源包缓存
    /// <summary>
    /// Used as a set, since each value equals its key; bundles named here are skipped by the
    /// periodic unload in Update.
    /// </summary>
    protected Dictionary<string, string> dontAutoUnload = new Dictionary<string, string>();//以下资源不自动卸载
    /// <summary>
    /// Per-bundle usage records filled by AddMark and swept by Update.
    /// </summary>
    protected Dictionary<string, TTAssetMark> mark = new Dictionary<string, TTAssetMark>();

    public void AddDontAutoUnload(string abName) {
        if (!dontAutoUnload.ContainsKey(abName)) {
            dontAutoUnload.Add(abName, abName);
        }
    }

    protected override void Init() {
        DontDestroyOnLoad(gameObject);
        // The manifest is read from the persistent folder. If it is missing, assetInfo stays
        // empty, so GetDepend logs errors and LoadBundle's manifest lookups throw and return null.
        string file = TTLoadHelp.GetAbPath(false) + "/_assets.bytes";
        if (!File.Exists(file)) { return; }
        byte[] bytes = File.ReadAllBytes(file);
        List<TTAssetAB> list = EasySerializer.DeserializeObjectFromFile(bytes) as List<TTAssetAB>;
        for (int i = 0, icnt = list.Count; i < icnt; i++) {
            // Add throws on a duplicate bundle name in the manifest.
            assetInfo.Add(list[i].ab, list[i]);
        }
    }

    protected float delta;
    /// <summary>
    /// Roughly every 15 seconds, sweeps the marks: destroyed objects are removed from each mark's
    /// list, and any live object resets the mark's timer. A mark with no live objects gains 15 each
    /// sweep, so it reaches 30 and is unloaded on the second empty sweep, about 30 seconds after
    /// its last object went away.
    /// </summary>
    void Update() {
        delta = delta + Time.deltaTime;
        if (delta > 15) {
            delta = 0;
            List<string> remove = new List<string>();
            Dictionary<string, TTAssetMark>.Enumerator e = mark.GetEnumerator();
            while (e.MoveNext()) {
                string key = e.Current.Key;
                var cur = e.Current.Value;
                // isUse ends up true only when the list holds no live object, which is the case
                // that leads to unloading.
                bool isUse = true;
                // The index only advances on live entries, because RemoveAt shifts the next entry
                // into the current slot.
                for (int a = 0; a < cur.refUse.Count;) {
                    if (cur.refUse[a] == null) {
                        cur.refUse.RemoveAt(a);
                        continue;
                    }
                    a++;
                    cur.time = 0;
                    isUse = false;
                }
                if (isUse) {
                    if (!dontAutoUnload.ContainsKey(key)) {
                        cur.time = cur.time + 15;
                        if (cur.time >= 30) {
                            remove.Add(key);
                        }
                    }
                }
            }

            // Removal happens after enumeration, because a dictionary can't be changed while it is
            // being enumerated. Unload is called with deep false, so assets already taken from the
            // bundle stay loaded.
            for (int a = 0; a < remove.Count; a++) {
                Unload(remove[a]);
                mark.Remove(remove[a]);
            }
        }
    }

    /// <summary>
    /// 添加到缓存
    /// </summary>
    public void AddToCached(string abName, AssetBundle ab) {
        //已经缓存过的不再缓存
        AssetBundle abFromCached = null;
        // The first bundle stored under a name is kept; a later bundle for the same name is not
        // stored.
        cachedBundle.TryGetValue(abName, out abFromCached);
        if (abFromCached == null) {
            cachedBundle.Add(abName, ab);
        }
    }

    /// <summary>
    /// 从缓存中获取
    /// </summary>
    public AssetBundle GetFromCached(string abName) {
        AssetBundle ab = null;
        cachedBundle.TryGetValue(abName, out ab);
        return ab;
    }

    /// <summary>
    /// 如果没有必要，不需要调用该方法
    /// </summary>
    public void RemoveCached(string abName) {
        // Only drops the cache entry and does not unload the AssetBundle; Unload does both.
        AssetBundle ab = GetFromCached(abName);
        if (ab != null) {
            cachedBundle.Remove(abName);
        }
    }

    /// <summary>
    /// Depth-first collection. Each dependency is added before its own dependencies, and Contains
    /// keeps the list free of duplicates. Example: A depends on B and B depends on C, giving [B,
    /// C]. A name missing from the manifest logs an error and stops that branch only.
    /// </summary>
    public void GetDepend(string abName, ref List<string> list) {
        TTAssetAB abinfo;
        assetInfo.TryGetValue(abName, out abinfo);
        if (abinfo == null) {
            TTDebuger.LogError(">>>>>> cant find ab: " + abName, "TTLoader");
            return;
        }
        for (int i = 0; i < abinfo.dep.Length; i++) {
            if (!list.Contains(abinfo.dep[i])) {
                list.Add(abinfo.dep[i]);
            }
            GetDepend(abinfo.dep[i], ref list);
        }
    }

    /// <summary>
    /// 直接从AB包里取数据
    /// </summary>
    /// <param name="abName">ab包名字</param>
    public AssetBundle LoadBundle(string abName) {
        try {
            // Names are lowercased, so cache keys and file names are lowercase. Dependencies are
            // loaded first because a bundle's assets need their dependency bundles already loaded.
            abName = abName.ToLower();
            AssetBundle cached = GetFromCached(abName);
            if (cached != null) {
                return cached;
            }
            LoadDependencies(abName);
            TTDebuger.Log("abName:" + abName);
            // These manifest lookups throw KeyNotFoundException for an unknown name; the catch
            // logs it and the method returns null.
            TTDebuger.Log("assetInfo[abName]:" + assetInfo[abName]);
            TTDebuger.Log("assetInfo[abName].stream:" + assetInfo[abName].stream);
            cached = AssetBundle.LoadFromFile(TTLoadHelp.GetAbPath(assetInfo[abName].stream) + "/" + abName + ".ab");

            if (cached != null) {
                // The name was checked against the cache above, so Add does not meet an existing
                // key here.
                cachedBundle.Add(abName, cached);
                TTDebuger.Log(">>>>>> load ab: " + abName, "TTLoader");
                return cached;
            } else {
                Debug.LogError(">>>>>> load ab from file is null:" + abName);
            }

        } catch (Exception exp) {
            Debug.LogError(">>>>>> load assetbundle error:" + exp);
        }

        return null;
    }

    /// <summary>
    /// 仅仅添加ab包
    /// </summary>
    public void LoadDependencies(string abName) {
        List<string> list = new List<string>();
        GetDepend(abName, ref list);
        if (list.Count > 0) {
            for (int i = 0; i < list.Count; i++) {
                AssetBundle cached = GetFromCached(list[i]);
                if (cached != null) {
                    continue;
                }
                TTAssetAB depInfo;
                // A dependency missing from the manifest takes the requesting bundle's folder
                // flag.
                bool stream = assetInfo.TryGetValue(list[i], out depInfo) ? depInfo.stream : assetInfo[abName].stream;
                string path = TTLoadHelp.GetAbPath(stream) + "/" + list[i];
                cached = AssetBundle.LoadFromFile(path + ".ab");
                // A dependency that fails to load is left uncached and skipped without a log
                // entry, and the main bundle still loads.
                if (cached != null) {
                    TTDebuger.Log(">>>>>> load ab: " + list[i], "TTLoader");
                    AddToCached(list[i], cached);
                }
            }
        }
    }

    /// <summary>
    /// 直接从AB包里取数据
    /// </summary>
    /// <param name="abName">ab包名字</param>
    /// <param name="assetName">asset名字</param>
    public UnityEngine.Object LoadAsset(string abName, string assetName) {
        try {
            // 资源
            AssetBundle cached = GetFromCached(abName);
            if (cached != null) {
                return cached.LoadAsset(assetName);
            }
            cached = LoadBundle(abName);
            if (cached != null) {
                return cached.LoadAsset(assetName);
            }
        } catch (Exception exp) {
            Debug.LogError(">>>>>> load assetbundle exception:" + exp);
        }
        return null;
    }

    public void LoadBundleAsync(string abName, Action<UnityEngine.Object> callback) {
        abName = abName.ToLower();
        AssetBundle cached = GetFromCached(abName);
        // On a cache hit the callback runs at once inside this call; otherwise it runs later from
        // the coroutine, and only if the download succeeds. The value passed is the AssetBundle
        // itself.
        if (cached != null) {
            if (callback != null)
                callback(cached);
            return;
        }
        new AssetBundleOperation(abName, callback).StartLoad();
    }

    /// <summary>
    /// 直接从AB包里取数据
    /// </summary>
    public void LoadAssetAsync(string abName, string assetName, Action<UnityEngine.Object> callback) {
        LoadBundleAsync(abName, (ab) => {
            // The callback fires only when the asset exists; a missing asset or a failed bundle
            // load means it is never called.
            UnityEngine.Object assetObj = (ab as AssetBundle).LoadAsset(assetName);
            if (assetObj != null) {
                if (callback != null)
                    callback(assetObj);
            } else {
                TTDebuger.Log(">>>>>> load asset is null:" + assetName, "TTLoader", Color.yellow);
            }
        });
    }

    public void Unload(string abName, bool deep = false) {
        TTDebuger.Log(">>>>>> release ab:" + abName, "TTLoader", Color.yellow);
        AssetBundle ab = GetFromCached(abName);
        if (ab != null) {
            // deep is passed as Unity's unloadAllLoadedObjects flag, so true also destroys assets
            // already loaded from the bundle.
            ab.Unload(deep);
            cachedBundle.Remove(abName);
        }
    }

    /// <summary>
    /// Used as a set of bundle names whose download is in flight; the values are never read.
    /// </summary>
    protected Dictionary<string, string> loadDic = new Dictionary<string, string>(); //加载映射     
    /// <summary>
    /// One asynchronous bundle load. Its dep list holds all transitive dependencies, and the
    /// coroutine waits until every one of them is cached.
    /// </summary>
    public class AssetBundleOperation {
        public Action<UnityEngine.Object> callback;
        public string abName;
        public List<string> dep = new List<string>();

        public AssetBundleOperation(string _abName, Action<UnityEngine.Object> _callback = null) {
            abName = _abName;
            callback = _callback;
            // Starts its own operation for each uncached dependency. Transitive dependencies can
            // be requested more than once, but the loadDic wait and the cache check in Load mean a
            // second request for the same name reuses the first download.
            TTLoadBase.Instance.GetDepend(abName, ref dep);
            if (dep.Count > 0) {
                for (int i = 0; i < dep.Count; i++) {
                    AssetBundle cached = TTLoadBase.Instance.GetFromCached(dep[i]);
                    if (cached == null) {
                        new TTLoadBase.AssetBundleOperation(dep[i]).StartLoad();
                    }
                }
            }
        }

        public void StartLoad() {
            Instance.StartCoroutine(Load());
        }

        /// <summary>
        /// Runs once per frame until it can start: no same-name download is running, no more than
        /// 49 others run, and all dependencies are cached.
        /// </summary>
        private IEnumerator Load() {
            while (true) {
                string loading;
                if (Instance.loadDic.TryGetValue(abName, out loading)) {
                    yield return null;
                    continue;
                }
                // loadCount above 49 waits, so at most 50 downloads run at once.
                if (Instance.loadCount > 49) {
                    yield return null;
                    continue;
                }
                bool loadOver = true;
                for (int i = 0; i < dep.Count; i++) {
                    AssetBundle cached = TTLoadBase.Instance.GetFromCached(dep[i]);
                    if (cached == null) {
                        loadOver = false;
                        break;
                    }
                }
                
                if (loadOver) { break; }
                yield return null;
            }
            
            //先看下是否在缓存中
            AssetBundle ab = Instance.GetFromCached(abName);
            // While this operation waited, another one may have loaded the same bundle.
            if (ab != null) {
                if (callback != null)
                    callback(ab);
                yield break;
            }
            
            //开始load
            WWW w = new WWW(TTLoadHelp.GetAbPath(Instance.assetInfo[abName].stream, true) + "/" + abName + ".ab");
            // The counter and the in-flight entry are set in the same frame as the cache check,
            // with no yield in between, so another operation for this name waits instead of
            // downloading again.
            Instance.loadCount++;
            if (!Instance.loadDic.ContainsKey(abName)) {
                Instance.loadDic.Add(abName, string.Empty);
            }
            
            yield return w;
            if (w.error == null) {
                ab = w.assetBundle;
                if (ab != null) {
                    Instance.AddToCached(abName, ab);
                    TTDebuger.Log(">>>>>> load ab: " + abName, "TTLoader");
                    Debug.Log(">>>>>> load ab: " + abName);
                    // On failure the callback is not called, so callers and the operations waiting
                    // on this bundle get no notice.
                    if (callback != null)
                        callback(ab);
                } else {
                    TTDebuger.Log(">>>>>> load ab fail: " + abName, "TTLoader", Color.cyan);
                    Debug.Log(">>>>>> load ab fail: " + abName);
                }
            } else {
                TTDebuger.LogError("www error: " + w.error + " path: " + TTLoadHelp.GetAbPath(Instance.assetInfo[abName].stream, true) + "/" + abName, "TTLoader");
                Debug.Log("www error: " + w.error + " path: " + TTLoadHelp.GetAbPath(Instance.assetInfo[abName].stream, true) + "/" + abName);
            }
            
            // Releasing the slot and the in-flight entry lets waiting operations continue.
            // Same-name waiters then find the bundle cached, or download it again if this attempt
            // failed.
            Instance.loadCount--;
            Instance.loadDic.Remove(abName);
            w.Dispose();
        }
    }

    /// <summary>
    /// Number of WWW downloads currently in flight across all operations.
    /// </summary>
    protected int loadCount;
    /// <summary>
    /// The first call for a name creates its record with the object; later calls append the object
    /// to that record.
    /// </summary>
    public void AddMark(string abName, UnityEngine.Object o) {
        if (!mark.ContainsKey(abName)) {
            mark.Add(abName, new TTAssetMark(o));
        } else {
            TTAssetMark m = mark[abName];
            m.AddMark(o);
        }
    }
}
