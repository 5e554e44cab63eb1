/*
 * Switches scenes by loading "empty" first. Then, once any "map." + name bundle is ready, it loads
 * the scene asynchronously in a coroutine hosted by the TTLuaMain singleton, because a static
 * class cannot run coroutines itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MapLoader {
    public static void Load(string name, Action<float> callback) {
        SceneManager.LoadScene("empty");

        if (TTLoadHelp.LoadFromAB("map")) {
            // If the bundle load returns null, the scene load never starts and the callback never
            // fires.
            TTSingleton<TTLoadBase>.Instance.LoadBundleAsync("map." + name, (o) => {
                if (o != null) {
                    TTSingleton<TTLuaMain>.Instance.StartCoroutine(IELoad(name, callback));
                }
            });
        }
        else {
            TTSingleton<TTLuaMain>.Instance.StartCoroutine(IELoad(name, callback));
        }
    }

    private static IEnumerator IELoad(string name, Action<float> callback) {
        var request = SceneManager.LoadSceneAsync(name);

        yield return request;

        // The operation has finished by this point, so the progress reported here is 1.
        if (callback != null)
            callback(request.progress);
    }

    public static void Unload(string ab, bool deep) {
        TTSingleton<TTLoadBase>.Instance.Unload("map." + ab, deep);
    }
}
