/*
 * Holds an ab name, a time value and a growing list of objects, which starts with the
 * constructor's argument.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class TTAssetMark
{
  public string ab;
  public List<UnityEngine.Object> refUse;

  public float time;

  public TTAssetMark(UnityEngine.Object o)
  {
    if (refUse == null)
    {
      refUse = new List<UnityEngine.Object>();
    }
    refUse.Add(o);
  }

  /// <summary>
  /// Appends without checking for duplicates.
  /// </summary>
  public void AddMark(UnityEngine.Object o)
  {
    refUse.Add(o);
  }
}
