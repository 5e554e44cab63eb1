/*
 * Sets the same sortingOrder on every renderer in the assigned array, so a group can be layered as
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 简单写个 
/// </summary>
public class ChangeSorting : MonoBehaviour {
    public Renderer[] render;
    public void SetOrder(int index) {
        int len = render.Length;
        if (len == 0) { return; }
        for (int i = 0; i < len; i++) {
            render[i].sortingOrder = index;
        }
    }
}
