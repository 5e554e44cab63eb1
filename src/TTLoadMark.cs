/*
 * When its GameObject wakes, records it as a user of its bundle and of every dependency, so
 * TTLoadBase keeps them loaded while the object lives.
 */
using System.Collections.Generic;
using UnityEngine;

public class TTLoadMark : MonoBehaviour {
    public string abName;
    void Awake() {
        if (!TTLoadHelp.LoadFromAB("mark")) {
            return;
        }
        List<string> list = new List<string>();
        TTLoadBase.Instance.GetDepend(abName, ref list);
        for (int i = 0; i < list.Count; i++) {
            TTLoadBase.Instance.AddMark(list[i], gameObject);
        }
        TTLoadBase.Instance.AddMark(abName, gameObject);
    }
}
