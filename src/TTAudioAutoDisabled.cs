using UnityEngine;

/// <summary>
/// Hides its pooled audio object, which frees it in the pool, once its AudioSource has played its
/// clip out; a looping source keeps it shown.
/// </summary>
public class TTAudioAutoDisabled : MonoBehaviour
{
    private AudioSource source;
    private bool wasPlaying;

    void OnEnable()
    {
        wasPlaying = false;
    }

    void Update()
    {
        if (source == null) source = GetComponent<AudioSource>();
        if (source == null) return;
        if (source.isPlaying) wasPlaying = true;
        else if (wasPlaying) gameObject.SetActive(false);
    }
}
