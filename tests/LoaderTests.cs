using System.IO;
using System.Text;
using SLua;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoaderTests
{
    // Runs code as file t of a lua.all bundle through a TTLuaExecute (global R is the test folder); call after the other bundles.
    static LuaState Lua(string code)
    {
        // The path sits in Lua long brackets, which read backslashes literally, so R holds the
        // folder as written on Windows too.
        Env.Bundle("lua.all", null, true, Env.Script("t.lua", "R=[[" + Env.Root + "]]\n" + code));
        new GameObject("lua").AddComponent<TTLuaExecute>().luaFilePath = "t";
        Env.Frames(1);
        return TTLuaMain.Instance.luaState;
    }

    // 16-bit mono PCM WAV of silence.
    static byte[] Wav(int samples, int rate = 1000)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        // The RIFF size is 36 plus the data bytes: 4 for WAVE, 8 + 16 for the fmt chunk and 8 for
        // the data header; Wav(500) gives 1000 data bytes and a size of 1036.
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        // fmt chunk: PCM format 1, one channel, the rate, a byte rate of rate * 2 and a block
        // align of 2 for 2-byte mono frames, 16 bits.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        // The data size is samples * 2, so at 2 bytes per sample and one channel a reader gets
        // back exactly the sample count asked for.
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
        return m.ToArray();
    }

    static AssetBundle Cached(string ab) => TTLoadBase.Instance.GetFromCached(ab);

    // Sync and async loads pull dependencies listed in _assets.bytes first, the cache, Unload/UnloadAB, a bundle not listed.
    [Fact]
    public void BundlesLoadWithDependenciesCacheAndUnload()
    {
        Env.Fresh();
        // base goes to the AssetBundles folder and the others to StreamingAssets, so resolving
        // top, then mid, then base reads from both places.
        Env.Bundle("base", null, false, Env.Entry("b.txt", "B"));
        Env.Bundle("mid", new[] { "base" }, true, Env.Entry("m.txt", "M"));
        Env.Bundle("top", new[] { "mid" }, true, Env.Entry("t.txt", "T"));
        // Assets are named without their extension: entry t.txt is asset t.
        var t = TTLoadBase.Instance.LoadAsset("top", "t") as TextAsset;
        Assert.Equal("T", t.text);
        Assert.NotNull(Cached("mid"));
        Assert.NotNull(Cached("base"));
        // The second load returns the same object, served from the cache.
        Assert.Same(t, TTLoadBase.Instance.LoadAsset("top", "t"));

        LuaBind.UnloadAB("top");
        // With top and mid both dropped, the async load below has to load the chain again, and mid
        // is back in the cache afterwards.
        LuaBind.Unload("mid", false);
        Assert.Null(Cached("top"));
        Object got = null;
        TTLoadBase.Instance.LoadAssetAsync("top", "t", o => got = o);
        // If the two seconds pass first, got stays null and the next line fails.
        Env.Until(() => got != null, 2);
        Assert.Equal("T", (got as TextAsset).text);
        Assert.NotNull(Cached("mid"));

        Assert.Null(TTLoadBase.Instance.LoadAsset("nope", "x"));
        Assert.True(Env.Logged("cant find ab: nope"));
    }

    // TTLoadMark and AddMark keep a bundle; 30 s after its marked objects are gone it is unloaded, unless AddDontAutoUnload.
    [Fact]
    public void MarkedBundlesUnloadAfterTheirObjectsGoUnlessKept()
    {
        Env.Fresh();
        Env.Bundle("base", null, true, Env.Entry("b.txt", "B"));
        Env.Bundle("mid", new[] { "base" }, true, Env.Entry("m.txt", "M"));
        Env.Bundle("top", new[] { "mid" }, true, Env.Entry("p.prefab", "TTLoadMark"));
        var prefab = (GameObject)TTLoadBase.Instance.LoadAsset("top", "p");
        // Set on the prefab before cloning, so that the clone a is marked for top.
        prefab.GetComponent<TTLoadMark>().abName = "top";
        var a = Object.Instantiate(prefab);
        var b = new GameObject("b");
        LuaBind.AddMark("top", b);
        LuaBind.AddDontAutoUnload("mid");
        // 50 frames of 1 s each make 50 s of game time, over the 30 s limit; while a and b are
        // alive, base is still kept.
        Env.Frames(50, 1);
        Assert.NotNull(Cached("base"));
        Object.Destroy(a);
        // After a is gone, base is unloaded while top stays, still held by b's mark, and mid stays
        // through AddDontAutoUnload.
        Env.Frames(50, 1);
        Assert.Null(Cached("base"));
        Assert.NotNull(Cached("top"));
        Object.Destroy(b);
        // With b gone too, top goes, and mid is still kept.
        Env.Frames(50, 1);
        Assert.Null(Cached("top"));
        Assert.NotNull(Cached("mid"));
    }

    // UI prefabs and clones (RectTransform values kept under the parent), atlas sprites, images, sync and async.
    [Fact]
    public void UiPrefabsClonesSpritesAndImages()
    {
        Env.Fresh();
        // A prefab entry's text names its components, one per line; this one gets a RectTransform.
        Env.Bundle("ui.login", null, true, Env.Entry("login.prefab", "RectTransform"));
        Env.Bundle("img.home.atlas", null, true, Env.Entry("icon.png", "x"));
        Env.Bundle("img.bg.day", null, true, Env.Entry("day.png", "x"));
        // GetUI is given a dotted name and LoadUI the bare one; both reach ui.login and return the
        // same object.
        var ui = (GameObject)LuaBind.GetUI("a.b.login");
        Object got = null;
        LuaBind.LoadUI("login", o => got = o);
        Assert.Same(ui, got);
        var rt = (RectTransform)ui.transform;
        rt.anchoredPosition3D = new Vector3(10, 20, 0);
        rt.sizeDelta = new Vector2(30, 40);
        var parent = new GameObject("p", typeof(RectTransform)).transform;
        // The parent is moved and scaled by 0.5, so a clone placed by world values would show
        // local values other than those asserted below.
        parent.localPosition = new Vector3(100, 0, 0);
        parent.localScale = Vector3.one * 0.5f;
        var clone = (GameObject)LuaBind.GetCloneUI("login", parent);
        LuaBind.LoadCloneUI("login", parent, o => got = o);
        foreach (var c in new[] { clone, (GameObject)got })
        {
            var r = (RectTransform)c.transform;
            Assert.Same(parent, r.parent);
            Assert.Equal(new Vector3(10, 20, 0), r.anchoredPosition3D);
            Assert.Equal(new Vector2(30, 40), r.sizeDelta);
            Assert.Equal(Vector3.one, r.localScale);
        }
        // Each call makes its own clone.
        Assert.NotSame(clone, got);

        // A sprite name is atlas.sprite, read from bundle img.<atlas>.atlas, and an image name is
        // read from img.<name>, matching the bundles written above.
        Sprite icon = LuaBind.GetSprite("home.icon");
        Assert.Equal("icon", icon.name);
        LuaBind.LoadSprite("home.icon", s => got = s);
        Assert.Same(icon, got);
        var day = LuaBind.GetImage("bg.day");
        Assert.Equal("day", day.name);
        LuaBind.LoadImage("bg.day", o => got = o);
        Assert.Same(day, got);
    }

    // A clone of a prefab without RectTransform keeps its local position and scale under the parent (both paths).
    [Fact]
    public void PlainUiCloneKeepsLocalPositionAndScale()
    {
        Env.Fresh();
        Env.Bundle("ui.model", null, true, Env.Entry("model.prefab", ""));
        var prefab = (GameObject)LuaBind.GetUI("model");
        // The loaded prefab itself is changed, so the clones have to copy these local values.
        prefab.transform.localPosition = new Vector3(1, 2, 3);
        prefab.transform.localScale = Vector3.one * 2;
        var parent = new GameObject("p").transform;
        parent.localPosition = new Vector3(100, 0, 0);
        parent.localScale = Vector3.one * 0.5f;
        Object got = null;
        LuaBind.LoadCloneUI("model", parent, o => got = o);
        foreach (var c in new[] { (GameObject)LuaBind.GetCloneUI("model", parent), (GameObject)got })
        {
            Assert.Same(parent, c.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), c.transform.localPosition);
            Assert.Equal(Vector3.one * 2, c.transform.localScale);
        }
    }

    // Configs from config.all and PB files from pb.all, decrypted, BOM dropped, read from Lua.
    [Fact]
    public void ConfigsAndPbFromLua()
    {
        Env.Fresh();
        // The BOM must not reach Lua: the expected strings start at return.
        Env.Bundle("config.all", null, true, Env.Script("items.lua", "\uFEFFreturn {n=1}"));
        Env.Bundle("pb.all", null, true, Env.Script("login.pb", "\uFEFFPB"), Env.Script("parser.lua", "P"));
        // 'cfg.items' and 'items' both resolve to config.all's items.lua, a missing config gives
        // nil (null on the C# side), and proto. names read from pb.all.
        var L = Lua("s = LuaBind.GetConfigStr('cfg.items'); b = LuaBind.GetConfig('items'); m = LuaBind.GetConfigStr('cfg.none')\n" +
            "pb = LuaBind.GetPB('proto.login'); pp = LuaBind.GetPBParser('proto.parser')");
        Assert.Equal("return {n=1}", L["s"]);
        Assert.Equal("return {n=1}", L["b"]);
        Assert.Null(L["m"]);
        Assert.Equal("PB", L["pb"]);
        Assert.Equal("P", L["pp"]);
    }

    // Characters from char.<name>, returned as loaded (not cloned), sync and async from Lua.
    [Fact]
    public void CharactersFromLua()
    {
        Env.Fresh();
        Env.Bundle("char.hero", null, true, Env.Entry("hero.prefab", ""));
        var L = Lua("a = LuaBind.GetCharacter('hero'); LuaBind.LoadCharacter('hero', function(o) b = o end)");
        Assert.Equal("hero", ((GameObject)L["a"]).name);
        // Both calls give the same object, as characters are not cloned.
        Assert.Same(L["a"], L["b"]);
    }

    // LoadMap opens scene "empty", loads map.<name>, then its scene, and calls back with the progress; UnloadMap.
    [Fact]
    public void MapLoadsThroughEmptySceneAndUnloads()
    {
        Env.Fresh();
        int empties = 0;
        // The callback counts how often scene empty is opened.
        SceneManager.RegisterScene("empty", () => empties++);
        Env.Bundle("map.town", null, true, Env.Entry("town.unity", ""));
        var L = Lua("LuaBind.LoadMap('town', function(p) progress = p end)");
        Env.Frames(2);
        Assert.Equal(1, empties);
        Assert.Equal("town", SceneManager.GetActiveScene().name);
        Assert.Equal(1.0, L["progress"]);
        Assert.NotNull(Cached("map.town"));
        LuaBind.UnloadMap("town", false);
        Assert.Null(Cached("map.town"));
    }

    // Pooled effects hide after the longest non-looping particle or clip plus delay; the next load reuses the instance.
    [Fact]
    public void PooledEffectsAutoDisableAndAreReused()
    {
        Env.Fresh();
        Env.Bundle("eff.boom", null, true, Env.Entry("boom.prefab", "TTEffectAutoDisabled\nParticleSystem\nParticleSystem\nAnimator"));
        var prefab = (GameObject)TTLoadBase.Instance.LoadAsset("eff.boom", "boom");
        var ps = prefab.GetComponents<ParticleSystem>();
        // MainModule is a struct, but its setters write through to the particle system, so
        // changing the copy m is enough. ps[0] does not loop and lasts 1.5 s plus a 0.2 s delay,
        // 1.7 s in all; ps[1] keeps the default loop, so its 9 s are not counted.
        var m = ps[0].main; m.loop = false; m.duration = 1.5f; m.startDelayMultiplier = 0.2f;
        m = ps[1].main; m.duration = 9;
        // Of the clips, only the non-looping 1 s one counts, so the longest length stays 1.7 s.
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { length = 1 }, new AnimationClip { length = 9, wrapMode = WrapMode.Loop } }
        };
        var fx = (Transform)LuaBind.GetEffect("boom");
        Env.Frames(50);
        // fx is still showing after 1 s, so a second instance is made.
        var other = (Transform)LuaBind.GetEffect("boom");
        Assert.NotSame(fx, other);
        // At 2.1 s fx is still shown; 10 more frames bring it to 2.3 s, past the 2.2 s total,
        // while other is only 1.3 s old.
        Env.Frames(55);
        Assert.True(fx.gameObject.activeSelf);
        Env.Frames(10);  // 1.7 s + 0.5 s delay
        Assert.False(fx.gameObject.activeSelf);
        Assert.True(other.gameObject.activeSelf);
        Object got = null;
        // The hidden fx is handed out again instead of a new instance.
        LuaBind.LoadEffect("boom", o => got = o);
        Assert.Same(fx, got);
        // 115 frames are 2.3 s, past the 2.2 s again, so the reused instance hides once more.
        Env.Frames(115);
        Assert.False(fx.gameObject.activeSelf);
    }

    // An effect whose particles all loop has no length, so it is never hidden.
    [Fact]
    public void LoopingEffectStaysShown()
    {
        Env.Fresh();
        Env.Bundle("eff.loop", null, true, Env.Entry("loop.prefab", "TTEffectAutoDisabled\nParticleSystem"));
        var fx = (Transform)LuaBind.GetEffect("loop");
        // 200 frames are 4 s, well past the 2.2 s the effect above needed.
        Env.Frames(200);
        Assert.True(fx.gameObject.activeSelf);
    }

    // Pooled audio (bundle, background music) hides when played out and is reused, also after a scene load; clips
    // from WAV files; GetAudioClips joins them in their own channels and rate.
    [Fact]
    public void PooledAudioAndClipsFromFiles()
    {
        string p = Env.Fresh() + "/Persistent/";
        // 500 samples at 1000 Hz make a 0.5 s clip.
        Env.Bundle("au.hit", null, true, new System.Collections.Generic.KeyValuePair<string, byte[]>("hit.wav", Wav(500)));
        Directory.CreateDirectory(p + "audio/bgm");
        // WAV bytes stored under an .ogg name; the asserts below expect its 2000 samples.
        File.WriteAllBytes(p + "audio/bgm/day.ogg", Wav(2000));
        File.WriteAllBytes(p + "a.wav", Wav(300));
        // The two a.wav files join into 300 + 300 = 600 samples, and the missing file adds none.
        var L = Lua("LuaBind.GetAudioClips({R..'/Persistent/a.wav', R..'/Persistent/none.wav', R..'/Persistent/a.wav'}, function(c) joined = c end)");
        var joined = (AudioClip)L["joined"];
        Assert.Equal(new[] { 600, 1, 1000 }, new[] { joined.samples, joined.channels, joined.frequency });
        // sfx.hit and hit both load from au.hit; a is still in use, so b is a new instance.
        var a = (Transform)LuaBind.GetAudio("sfx.hit");
        var b = (Transform)LuaBind.GetAudio("hit");
        Assert.NotSame(a, b);
        foreach (var t in new[] { a, b }) { Assert.Equal(500, t.GetComponent<AudioSource>().clip.samples); t.GetComponent<AudioSource>().Play(); }
        // 20 frames are 0.4 s, shorter than the 0.5 s clip; 10 more make 0.6 s, and both sources
        // have played out.
        Env.Frames(20);
        Assert.True(a.gameObject.activeSelf);
        Env.Frames(10);
        Assert.False(a.gameObject.activeSelf);
        Assert.False(b.gameObject.activeSelf);
        // Hidden instances are reused: GetAudio gets a back, and LoadAudio then gets b.
        Assert.Same(a, LuaBind.GetAudio("hit"));
        Object got = null;
        LuaBind.LoadAudio("hit", o => got = o);
        Assert.Same(b, got);

        var bg = (Transform)LuaBind.GetBgMusic("bgm.day");
        Assert.Equal(2000, bg.GetComponent<AudioSource>().clip.samples);
        Assert.NotNull(bg.GetComponent<TTAudioAutoDisabled>());
        // GetAudioClip reads a.wav from the persistent folder and keeps it, so the second call
        // gives the same clip.
        var clip = (AudioClip)LuaBind.GetAudioClip("a.wav");
        Assert.Equal(300, clip.samples);
        Assert.Same(clip, LuaBind.GetAudioClip("a.wav"));
        Assert.Equal(2000, ((AudioClip)LuaBind.GetAudioClipByLocalPath(p + "audio/bgm/day.ogg")).samples);
        SceneManager.RegisterScene("empty", () => { });
        // After a scene load, GetAudio still hands out an instance holding the bundle's clip.
        SceneManager.LoadScene("empty");
        Env.Frames(1);
        Assert.Equal(500, ((Transform)LuaBind.GetAudio("hit")).GetComponent<AudioSource>().clip.samples);
    }

    // TTLoadFile's cache and LuaBind's file helpers, from Lua.
    [Fact]
    public void LocalFilesFromLua()
    {
        string p = Env.Fresh() + "/Persistent/";
        File.WriteAllBytes(p + "c.png", new byte[] { 1 });
        Directory.CreateDirectory(p + "book/sub");
        File.WriteAllText(p + "book/book_head.jpg", "h");
        File.WriteAllText(p + "book/1.jpg", "1");
        Loom.Instance.Use();
        var L = Lua(@"local P = R..'/Persistent/'
local function comic() return LuaBind.GetComic('c.png', 4, 4) end
a = comic(); b = comic(); LuaBind.UnloadFile('c.png'); c = comic()
LuaBind.UnloadType('UnityEngine.Texture2D'); d = comic(); LuaBind.UnloadAll(); e = comic()
LuaBind.WriteAllBytes(P..'s.lua', 'y=2'); lua = LuaBind.GetLua('s.lua')
LuaBind.WriteAllText(P..'t.txt', 'hé'); txt = LuaBind.ReadAllText(P..'t.txt'); size = LuaBind.GetFileSize(P..'t.txt')
LuaBind.ReFileName(P..'t.txt', P..'d/u.txt'); moved = LuaBind.FileExists(P..'d/u.txt') and not LuaBind.FileExists(P..'t.txt')
LuaBind.ReFileName(P..'t.txt', P..'d/u.txt'); kept = LuaBind.ReadAllText(P..'d/u.txt')
list = LuaBind.GetFileList(P..'d', '*.txt'); full = LuaBind.GetFileListByFullName(P, '*.txt', true)
LuaBind.DeleteFile(P..'s.lua'); LuaBind.DeleteDirectory(P..'d')
LuaBind.DeleteBookFiles(P..'book', function() deleted = true end)");
        // a and b come from the cache; UnloadFile, UnloadType for Texture2D and UnloadAll each
        // drop it, so c, d and e are each new textures.
        Assert.Same(L["a"], L["b"]);
        Assert.NotSame(L["b"], L["c"]);
        Assert.NotSame(L["c"], L["d"]);
        Assert.NotSame(L["d"], L["e"]);
        Assert.Equal("y=2", L["lua"]);
        Assert.Equal("hé", L["txt"]);
        Assert.Equal(6, L["size"]);
        Assert.Equal(true, L["moved"]);
        // The second ReFileName finds no source file and leaves d/u.txt as it was.
        Assert.Equal("hé", L["kept"]);
        Assert.Equal("u.txt", ((LuaTable)L["list"])[1]);
        Assert.Equal(Path.GetFullPath(p + "d/u.txt"), ((LuaTable)L["full"])[1]);
        Assert.False(File.Exists(p + "s.lua") || Directory.Exists(p + "d"));
        // deleted is set by DeleteBookFiles' callback, which may come later, so frames keep
        // running until it is set.
        Assert.True(Env.Until(() => L["deleted"] != null, 5));
        // Only book_head.jpg is left: 1.jpg and the sub folder are gone.
        Assert.Equal(new[] { p + "book/book_head.jpg" }, Directory.GetFileSystemEntries(p + "book"));
    }
}
