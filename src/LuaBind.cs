/*
 * Exposes engine and file services to Lua through static methods, most of which forward straight
 * to loader classes and TTSingleton instances. Beyond those forwards, it resolves types by name
 * for reflection calls and formats values and byte buffers for Lua printing. It runs single
 * downloads, book-file deletion and unzipping on new threads, and routes their progress, like that
 * of multi-downloads and uploads, to Lua functions through Loom.In. It also lists files, reads and
 * writes text, and joins audio clips. The only shared state is the static bookDownload reference,
 * which MultiDownload sets and StopBookDownLoad clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SLua;
using System.Text;
using UnityEngine.UI;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using TinyTeam.Debuger;
using System.Reflection;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Zip;

[CustomLuaClass]
public class LuaBind  {

    /// <summary>
    /// Passes deep through to TTLoadBase unchanged. UnloadAB below makes the same call with deep
    /// fixed to false.
    /// </summary>
    public static void Unload(string ab, bool deep)
    {
        TTSingleton<TTLoadBase>.Instance.Unload(ab, deep);
    }

    public static void AddMark(string ab, UnityEngine.Object ob)
    {
        TTSingleton<TTLoadBase>.Instance.AddMark(ab,ob);
    }

    /// <summary>
    /// For the UILoader pairs that follow, the Load form hands the asset to a callback and the Get
    /// form returns it from the synchronous overload.
    /// </summary>
    public static void LoadUI(string path,Action<UnityEngine.Object> call)
    {
        UILoader.Load(path, call);
    }

    /// <summary>
    /// parent is cast with as, so an object that is not a Transform reaches UILoader as null.
    /// </summary>
    public static void LoadCloneUI(string path, UnityEngine.Object parent, Action<UnityEngine.Object> call)
    {
        UILoader.LoadClone(path, parent as UnityEngine.Transform, call);
    }

    public static UnityEngine.Object GetUI(string path)
    {
        return UILoader.Load(path);
    }

    public static UnityEngine.Object GetCloneUI(string path, UnityEngine.Object parent)
    {
        return UILoader.LoadClone(path, parent as UnityEngine.Transform);
    }

    public static void LoadSprite(string path, Action<UnityEngine.Sprite> call)
    {
        UILoader.LoadSprite(path, call);
    }

    public static UnityEngine.Sprite GetSprite(string path)
    {
        return UILoader.LoadSprite(path);
    }

    public static void LoadImage(string path, Action<UnityEngine.Object> call)
    {
        UILoader.LoadImage(path, call);
    }

    public static UnityEngine.Object GetImage(string path)
    {
        return UILoader.LoadImage(path);
    }

    public static void GridInit(TTGridLayout tgl,int count)
    {
        tgl.GridInit(count);
    }

    public static void GridAddItem(TTGridLayout tgl,UnityEngine.Transform tran,int index,SLua.LuaFunction luaAction)
    {
        tgl.GridAddItem(tran,index,luaAction);
    }

    public static void GridStart( TTGridLayout tgl, bool b)
    {
        tgl.GridStart(b);
    }

    public static byte[] GetConfig(string path)
    {
        return ConfigLoader.Load(path);
    }

    public static string GetConfigStr(string path)
    {
        return ConfigLoader.LoadString(path);
    }

    public static byte[] GetPB(string path)
    {
        return LuaLoader.LoadPB(path);
    }

    public static byte[] GetPBParser(string path)
    {
        return LuaLoader.LoadPBParser(path);
    }

    public static void LoadCharacter(string path, Action<UnityEngine.Object> fn)
    {
        CharacterLoader.Load(path,fn);
    }

    public static UnityEngine.Object GetCharacter(string path)
    {
        return CharacterLoader.Load(path);
    }

    public static void LoadMap(string name, Action<float> fn)
    {
        MapLoader.Load(name, fn);
    }

    public static void UnloadMap(string ab, bool deep)
    {
        MapLoader.Unload(ab, deep);
    }

    public static void LoadEffect(string path, Action<UnityEngine.Object> fn)
    {
        EffectLoader.Load(path,fn);
    }

    public static UnityEngine.Object GetEffect(string path)
    {
        return EffectLoader.Load(path);
    }

    public static void LoadAudio(string path, Action<UnityEngine.Object> fn)
    {
        AudioLoader.Load(path,fn);
    }

    public static UnityEngine.Object GetAudio(string path)
    {
        return AudioLoader.Load(path);
    }

    public static UnityEngine.Object GetBgMusic(string path)
    {
        return AudioLoader.LoadBgMusic(path);
    }

    public static string GetLua(string path)
    {
        return TTSingleton<TTLoadFile>.Instance.GetLua(path);
    }

    public static UnityEngine.Object GetAudioClip(string path)
    {
         return  TTSingleton<TTLoadFile>.Instance.GetClip(path);
    }

    public static UnityEngine.Object GetAudioClipByLocalPath(string path)
    {
        return TTSingleton<TTLoadFile>.Instance.GetLocalClip(path);
    }

    public static UnityEngine.Object GetComic(string path, int width, int height)
    {
        return TTSingleton<TTLoadFile>.Instance.GetComic(path,width,height);
    }

    public static void UnloadFile(string path)
    {
        TTSingleton<TTLoadFile>.Instance.Unload(path);
    }

    public static void UnloadType(string type)
    {
        TTSingleton<TTLoadFile>.Instance.UnloadType(type);
    }

    public static void UnloadAll()
    {
        TTSingleton<TTLoadFile>.Instance.UnloadAll();
    }
    public static void AddUpdate(LuaFunction fn)
    {
        TTSingleton<TTLuaMain>.Instance.AddUpdate(fn);
    }

    public static void AddUpdate(LuaFunction fn, LuaTable t)
    {
        TTSingleton<TTLuaMain>.Instance.AddUpdate(fn, t);
    }

    public static void AddFixedUpdate(LuaFunction fn)
    {
        TTSingleton<TTLuaMain>.Instance.AddFixedUpdate(fn);
    }

    public static void AddFixedUpdate(LuaFunction fn, LuaTable t)
    {
        TTSingleton<TTLuaMain>.Instance.AddFixedUpdate(fn, t);
    }

    /// <summary>
    /// File.WriteAllBytes overwrites an existing file and does not create missing folders.
    /// </summary>
    public static void WriteAllBytes(string path,byte[] data)
    {
        File.WriteAllBytes(path,data);
    }

    /// <summary>
    /// Searches in three steps and returns the first match. First it tries Type.GetType, which
    /// without an assembly-qualified name looks only in the calling assembly and mscorlib. Then it
    /// tries Assembly-CSharp, then every loaded assembly in load order. A miss everywhere is logged
    /// and gives null.
    /// </summary>
    [DoNotToLua]
    public static Type FindType(string typeFullName)
    {
        Type _targetType = Type.GetType(typeFullName);
        if (_targetType == null)
        {
            Assembly _assembly = Assembly.Load("Assembly-CSharp");
            if (_assembly != null)
                _targetType = _assembly.GetType(typeFullName);
        }
        if (_targetType == null)
        {
            foreach (Assembly _a in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                _targetType = _a.GetType(typeFullName);
                if (_targetType != null)
                    return _targetType;
            }
        }
        if (_targetType == null)
        {
            TTDebuger.LogError(string.Format("Cant found right type in dlls,Type = {0}", typeFullName));
            return null;
        }
        return _targetType;
    }

    /// <summary>
    /// A null GameObject and an unknown type both log and return null before AddComponent is
    /// reached.
    /// </summary>
    public static Component AddComponent(GameObject go, string typeFullName)
    {
        if (go == null)
        {
            TTDebuger.LogError(string.Format("Cant AddComponet For Null GameObject! {0}", typeFullName));
            return null;
        }
        Type _targetType = FindType(typeFullName);
        if(_targetType == null)
        {
            TTDebuger.LogError(string.Format("Cant AddComponent For Type Cant Found Type = {0}", typeFullName));
            return null;
        }
        return go.AddComponent(_targetType);
    }

    /// <summary>
    /// Only public static methods are considered, matched case-insensitively. If several overloads
    /// share the name, GetMethod throws AmbiguousMatchException. args goes to Invoke as is, so its
    /// count and types must fit the method. The method's return value, or null for void, comes back
    /// to Lua.
    /// </summary>
    public static System.Object CallStaticMethod(string typeFullName, string funcName, params object[] args)
    {
        Type _targetType = FindType(typeFullName);
        if (_targetType == null)
        {
            TTDebuger.LogError(string.Format("Cant CallMethod For Null Type:{0}", typeFullName));
            return null;
        }
        var _methodInfo = _targetType.GetMethod(funcName,BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
        if (_methodInfo == null)
        {
            TTDebuger.LogError(string.Format("Cant CallMethod For Null MethodInfo:{0},{1}", typeFullName, funcName));
            return null;
        }
        return _methodInfo.Invoke(null, args);
    }

    /// <summary>
    /// Lua C function. Every path pushes two values, true and a display string, and returns 2 as
    /// the result count.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [StaticExport]
    public static int ToString(IntPtr l)
    {
        System.Object o = LuaObject.checkVar(l, 1);
        if (o == null)
        {
            // When checkVar gives null, a Lua string argument is read as raw bytes through
            // luaS_tolstring32.
            LuaTypes t = LuaDLL.lua_type(l, 1);
            if (t == LuaTypes.LUA_TSTRING)
            {
                int length;
                var str = LuaDLL.luaS_tolstring32(l, 1, out length);
                if (str != IntPtr.Zero)
                {
                    byte[] buffer = new byte[length];
                    Marshal.Copy(str, buffer, 0, length);
                    // An 8-byte string is read as a UInt64 in the machine's byte order and shown
                    // as its decimal text. Any other length shows up to its first 24 bytes as
                    // decimals: the bytes 1, 2, 3 become "bytes[1  2  3  ]".
                    if (length == 8)
                    {
                        LuaObject.pushValue(l, true);
                        LuaObject.pushValue(l, System.BitConverter.ToUInt64(buffer, 0).ToString());
                    }
                    else
                    {
                        //打印前24个bytes（太多了卡）
                        string str2 = "bytes[";
                        for (int i = 0; i < buffer.Length && i < 24; i++)
                        {
                            str2 += buffer[i].ToString() + "  ";
                        }
                        str2 += "]";
                        LuaObject.pushValue(l, true);
                        LuaObject.pushValue(l, str2);
                    }
                    return 2;
                }
            }
            // Non-string values, and strings whose pointer comes back zero, print as NULL.
            LuaObject.pushValue(l, true);
            LuaObject.pushValue(l, "NULL");
        }
        else if (o is Byte[])
        {
            // Byte arrays show up to their first 64 bytes in the same bytes[...] form.
            Byte[] buffer = o as Byte[];
            //打印前64个bytes（太多了卡）
            string str2 = "bytes[";
            for (int i = 0; i < buffer.Length && i < 64; i++)
            {
                str2 += buffer[i].ToString() + "  ";
            }
            str2 += "]";
            LuaObject.pushValue(l, true);
            LuaObject.pushValue(l, string.Format("{0}", str2));
        }
        else
        {
            LuaObject.pushValue(l, true);
            LuaObject.pushValue(l, o.ToString());
        }
        return 2;
    }

    public static void BrocastToCS(string eventName)
    {
        Messenger.Broadcast(eventName);
    }

    public static void UnloadAB(string abName)
    {
        TTSingleton<TTLoadBase>.Instance.Unload(abName, false);
    }


    ////////////////////下载///////////////////////////////////////
    public static bool DownloadSync(string url, string outPath)
    {
        // Runs on the caller's thread and returns only when DownloadFile finishes, passing back
        // its result.
        TTDownload ttd = new TTDownload();
        return ttd.DownloadFile(url, outPath);
    }


    /// <summary>
    /// Holds the most recent MultiDownload so StopBookDownLoad can reach it. A new MultiDownload
    /// replaces it without stopping the previous one.
    /// </summary>
    static TTBookDownload bookDownload = null;

    /// <summary>
    /// Returns the TTDownload at once while DownloadFile runs on a new thread. Loom's Use() is
    /// called on the caller's thread before the worker starts. Each progress report is wrapped in
    /// Loom.In, so fn is not called directly from the download thread.
    /// </summary>
    public static TTDownload Download(string url, string outPath, LuaFunction fn)
    {
        TTSingleton<Loom>.Instance.Use();
        TTDownload down = new TTDownload();

        down.process = (_curSize, _totalSize, _result) =>
        {
            Loom.In(() =>
            {
                fn.call(_curSize, _totalSize, _result);
            });
        };
        Thread thread = new Thread(() =>
        {
            down.DownloadFile(url, outPath);
        });
        thread.Start();
        return down;
    }

    //书籍下载
    public static TTBookDownload MultiDownload(string[] url, string[] outPath, int maxcon, LuaFunction fn)
    {
        // url, outPath and maxcon go straight to DownloadFiles, and no thread is started here. fn
        // receives the current and total length, the current and total count, and the result.
        TTSingleton<Loom>.Instance.Use();
        TTBookDownload down = new TTBookDownload();

        down.process = (curlen, totallen,curcount,totalcount, _result) =>
        {
            Loom.In(() =>
            {
                fn.call(curlen, totallen, curcount,totalcount, _result);
            });
        };
        down.DownloadFiles(url, outPath, maxcon);
        bookDownload = down;
        return down;
    }

    /// <summary>
    /// Stops and forgets the stored download. Calling it with nothing stored does nothing.
    /// </summary>
    public static void StopBookDownLoad()
    {
        if(bookDownload != null)
        {
            bookDownload.stopAllRequest();
        }
        bookDownload = null;
    }


    //文件夹上传
    public static TTUploadFiles UploadFiles(string url,string[] paths,string uid,string bookid,string chapter,LuaFunction fn)
    {
        // Routes progress the same way as Download, but UploadFiles is called directly on the
        // caller's thread.
        TTSingleton<Loom>.Instance.Use();
        TTUploadFiles up = new TTUploadFiles();

        up.process = (curlen,totallen,_result) =>
        {
            Loom.In(() =>
            {
                fn.call(curlen,totallen,_result);
            });
        };
        up.UploadFiles(url,paths,uid,bookid,chapter);
        return up;
    }

    /// <summary>
    /// File.WriteAllText with Encoding.UTF8 writes a byte order mark, which is why ReadAllText
    /// passes the bytes through CleanUTF8Bom before decoding.
    /// </summary>
    public static void WriteAllText(string path, string content)
    {
        File.WriteAllText(path, content,Encoding.UTF8);
    }

    /// <summary>
    /// A missing file gives null rather than an exception.
    /// </summary>
    public static string ReadAllText(string path)
    {
        if(!File.Exists(path))
        {
            return null;
        }
        var bytes = File.ReadAllBytes(path);
        bytes = LuaState.CleanUTF8Bom(bytes);
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }

    public static void DeleteFile(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        File.Delete(path);
    }

    /// <summary>
    /// Runs on a new thread. Every subfolder is deleted recursively, then every top-level file
    /// except one whose full name ends in book_head.jpg. fn runs through Loom.In only after all
    /// deletions. If the folder is missing, the thread returns and fn is never called.
    /// </summary>
    public static void DeleteBookFiles(string path, LuaFunction fn)
    {
        Action<bool> process = (_result) =>
        {
            Loom.In(() =>
            {
                if (_result)
                {
                    fn.call();
                }
            });
        };

        Thread thread = new Thread(() =>
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                return;
            }
            DirectoryInfo[] childDir = dir.GetDirectories();
            //先删除子文件夹
            foreach (DirectoryInfo temp in childDir)
            {
                DeleteDirectory(temp.FullName);
            }
            FileInfo[] childFile = dir.GetFiles();
            //删除文件夹中所有的文件，保留封面
            foreach (FileInfo temp in childFile)
            {
                if (!temp.FullName.EndsWith("book_head.jpg"))
                {
                    File.Delete(temp.FullName);
                }
            }

            process(true);
        });
        thread.Start();
    }

    public static void DeleteDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            return;
        }
        Directory.Delete(path, true);
    }

    /// <summary>
    /// Unpacks into a folder beside the archive, named after it without the extension:
    /// /data/book1.zip goes to /data/book1, which is created if absent. TTPack.UnPackThread does
    /// the work on a background thread, which does not keep the process alive. Progress reaches fn
    /// through Loom.In as total count, current count, total size and current size.
    /// </summary>
    public static void UnpackZip(string path, LuaFunction fn)
    {
        TTSingleton<Loom>.Instance.Use();
        TTPack.ProgressDelegate progress = new TTPack.ProgressDelegate((_totalCount, _curCount, _totalSize, _curSize) =>
        {
            Loom.In(() =>
            {
                fn.call(_totalCount, _curCount, _totalSize, _curSize);
            });
        });
        byte[] target = null;
        var outpath = Path.GetDirectoryName(path) + "/" + Path.GetFileNameWithoutExtension(path);
        TTDebuger.Log(outpath);
        if (!Directory.Exists(outpath))
        {
            Directory.CreateDirectory(outpath);
        }
        TTPack.ThreadUnPack unpack = new TTPack.ThreadUnPack(outpath, target, progress);

        Thread thread = new Thread(TTPack.UnPackThread);
        thread.IsBackground = true;
        thread.Start(unpack);
    }

    /// <summary>
    /// Returns a 1-based Lua table that ipairs can walk, or null when the folder is missing. With
    /// allDir, files in subfolders are included, and their returned paths keep the subfolder part.
    /// </summary>
    public static LuaTable GetFileList(string path, string pattern, bool allDir = false)
    {
        var dir = new DirectoryInfo(path);
        if (!dir.Exists)
        {
            return null;
        }
        FileInfo[] files;
        if (allDir)
            files = dir.GetFiles(pattern, SearchOption.AllDirectories);
        else
            files = dir.GetFiles(pattern, SearchOption.TopDirectoryOnly);

        LuaTable t = new LuaTable(LuaState.main);
        for (int i = 0; i < files.Length; i++)
        {
            // The paths returned are relative to path, e.g. "/a/b" plus "/a/b/c.txt" gives "c.txt".
            t[i + 1] = files[i].FullName.Remove(0, dir.FullName.TrimEnd('/', '\\').Length + 1);
        }
        return t;
    }

    /// <summary>
    /// Same search as GetFileList, but each entry is the file's full path.
    /// </summary>
    public static LuaTable GetFileListByFullName(string path, string pattern, bool allDir = false)
    {
        var dir = new DirectoryInfo(path);
        if (!dir.Exists)
        {
            return null;
        }
        FileInfo[] files;
        if (allDir)
            files = dir.GetFiles(pattern, SearchOption.AllDirectories);
        else
            files = dir.GetFiles(pattern, SearchOption.TopDirectoryOnly);

        LuaTable t = new LuaTable(LuaState.main);
        for (int i = 0; i < files.Length; i++)
        {
            t[i + 1] = files[i].FullName;
        }
        return t;
    }

    public static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// A missing file reports 0, the same as an empty one.
    /// </summary>
    public static long GetFileSize(string path)
    {
        if (File.Exists(path))
        {
            return new FileInfo(path).Length;
        }
        return 0;
    }

    public static void ReFileName(string srcFileName, string destFileName)
    {
        // The target folder is created when absent. When it exists and the source is there, any old
        // target file is removed first because File.Move fails if the destination exists.
        var p = Path.GetDirectoryName(destFileName);
        if (!Directory.Exists(p))
        {
            Directory.CreateDirectory(p);
        }
        else if (File.Exists(srcFileName))
        {
            DeleteFile(destFileName);
        }
        Debug.Log("改名1：" + srcFileName + "----" + destFileName);
        // A missing source is ignored silently, and the old destination is kept.
        if(File.Exists(srcFileName))
        {
            Debug.Log("改名2：" + srcFileName + "----" + destFileName);
            File.Move(srcFileName, destFileName);
            Debug.Log("改名3：" + srcFileName + "----" + destFileName);
        }
       
    }

    public static void AddDontAutoUnload(string abName)
    {
        TTSingleton<TTLoadBase>.Instance.AddDontAutoUnload(abName);
    }

    /// <summary>
    /// Existing options are replaced only when opts has at least one entry. Null or empty opts
    /// leaves the dropdown untouched.
    /// </summary>
    public static void AddOptionsToDropDown(Dropdown dp, String[] opts)
    {
        if (dp != null && opts != null && opts.Length > 0)
        {
            dp.options.Clear();
            List<string> options = new List<string>();
            for (int i = 0; i < opts.Length; i++)
            {
                options.Add(opts[i]);
            }
            dp.AddOptions(options);
        }
    }

    /// <summary>
    /// Loads every path synchronously, joins the clips and calls fn once with the result. A path
    /// that yields no AudioClip becomes null and Combine skips it. fn is not called when nothing
    /// could be joined. paths must not be null.
    /// </summary>
    public static void GetAudioClips(string[] paths, LuaFunction fn)
    {
        Debug.Log("ddd1"); 
        AudioClip[] data = new AudioClip[paths.Length];
        for (int i = 0; i < paths.Length; i++)
        {
            Debug.Log("ddd");
            data[i] = GetAudioClipByLocalPath(paths[i]) as AudioClip;
        }
        Debug.Log("ddd2");
        AudioClip ac = Combine(data);
        Debug.Log("ddd3");
        if (ac != null)
        {
            Debug.Log("ddd4");
            fn.call(ac);
        }
    }
    /// <summary>
    /// Joins clips end to end. The first pass sums samples × channels over the non-null clips; the
    /// second copies each clip's interleaved data at the running offset. The result takes its
    /// channels and frequency from the first non-null clip, so the inputs are expected to share
    /// them. Stereo clips of 1000 and 500 samples give 3000 floats and a 1500-sample clip.
    /// </summary>
    public static AudioClip Combine(AudioClip[] clips)
    {
        if (clips == null || clips.Length == 0)
        {
            Debug.Log("10023");
            return null;
        }
        int length = 0;
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] == null)
                continue;

            length += clips[i].samples * clips[i].channels;
        }
        float[] data = new float[length];
        length = 0;
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] == null)
                continue;

            float[] buffer = new float[clips[i].samples * clips[i].channels];
            clips[i].GetData(buffer, 0);
            buffer.CopyTo(data, length);
            length += buffer.Length;
        }
        // Returns null when no clip contributed data. A positive length means some clip was
        // non-null, so Array.Find below finds one.
        if (length == 0)
        {
            return null;
        }
       
        AudioClip first = Array.Find(clips, c => c != null);
        AudioClip result = AudioClip.Create("Combine", length / first.channels, first.channels, first.frequency, false);
        result.SetData(data, 0);

        return result;
    }

    /// <summary>
    /// Appends the two fixed source files, in order, as raw bytes into the fixed target file, which
    /// FileMode.Create creates or truncates. No MP3 frames are parsed.
    /// </summary>
    public static void CombineMp3()
    {
        //创建目标文件流
        FileStream fsTarget = new FileStream(@"C:\C.mp3", FileMode.Create);
        BinaryWriter BWTarget = new BinaryWriter(fsTarget);
        //创建文件流1
        FileStream fs1 = new FileStream(@"C:\A.MP3", FileMode.Open);
        BinaryReader BR1 = new BinaryReader(fs1);
        //合并文件1到目标文件流
        BWTarget.Write(BR1.ReadBytes((int)fs1.Length));
        BR1.Close(); fs1.Close();
        //创建文件流2
        FileStream fs2 = new FileStream(@"C:\B.MP3", FileMode.Open);
        BinaryReader BR2 = new BinaryReader(fs2);
        //合并文件2到目标文件流
        BWTarget.Write(BR2.ReadBytes((int)fs2.Length));   
        BR2.Close(); fs2.Close();
        BWTarget.Close(); fsTarget.Close();
    }

    /// <summary>
    /// The URL goes through a WWW object, and Application.OpenURL receives that object's url
    /// property.
    /// </summary>
    public static void OpenUrl(string url)
    {
        WWW www = new WWW(url);
        Application.OpenURL(www.url);
    }


}
