using UnityEngine;
using UnityEngine.UI;
public class TTLocalize : MonoBehaviour {
    public string key;
    bool mStart;
    string value
    {
        set {
            // An empty translation leaves the current text unchanged.
            if (!string.IsNullOrEmpty(value))
            {
                Text t_txt = GetComponent<Text>();
                if (t_txt != null)
                {
                    t_txt.text = value;
                }
                else
                {
                    Image t_img = GetComponent<Image>();
                    if (t_img != null)
                    {
                    }
                }
            }
        }
    }
    public void SetKey(string t_key)
    {
        key = t_key;
        OnLocalize();
    }
    void OnLocalize ()
    {
        // If no localization key has been specified, use the label's text as the key
        if (string.IsNullOrEmpty(key))
        {
            Text t_txt = GetComponent<Text>();
            if (t_txt != null)
            {
                key = t_txt.text;
            }
        }
        // If we still don't have a key, leave the value as blank
        if (!string.IsNullOrEmpty(key)) value = TTLanguage.Get(key);
    }
    /// <summary>
    /// Start already localizes on the first enable; later enables refresh in case the language
    /// changed while hidden.
    /// </summary>
    void OnEnable () { if (mStart) OnLocalize(); }
    void Start ()
    {
        mStart = true;
        OnLocalize();
    }
}
