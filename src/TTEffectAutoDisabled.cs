using UnityEngine;

/// <summary>
/// Hides or destroys this effect once its longest non-looping particle system or animation clip,
/// plus delay, has played.
/// </summary>
public class TTEffectAutoDisabled : MonoBehaviour
{
    //Effect Destroy
    public float m_timeToDespwn = -1f;
    public float delay = 0.5f;
    public System.Action callback;
    public bool autodestroy = false;
    //显示中
    private bool isActive;
    //非主动隐藏中
    public bool isShow;
    //初始化完毕中
    public bool isInit;

    private float m_timer;

    void Start()
    {
        // Lengths are read once here, not on later enables.
        Init(false);
    }

    void OnEnable()
    {
        m_timer = 0f;
        isActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isActive || !isInit) { return; }

        // If every child loops, the time stays at -1, so -1 + 0.5 <= 0 and the effect is never
        // hidden here.
        if (m_timeToDespwn + delay <= 0f) { return; }

        m_timer += Time.deltaTime;

        //刷新周期大于
        if (m_timer >= m_timeToDespwn + delay)
        {
            // Cleared first so the callback fires once per enable.
            isActive = false;
            if (callback != null) { this.callback(); }
            if (autodestroy)
            {
                Destroy(this.gameObject);
            }
            else if (!isShow)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    void Init(bool isEditor)
    {
        ParticleSystem[] tempdds = this.GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0; tempdds != null && i < tempdds.Length; i++)
        {
            // continue if enable loop
            if (tempdds[i].main.loop) { continue; }

            float temp;
            // Start delay counts toward length: 0.2 s delay + 1.5 s duration = 1.7 s.
            temp = tempdds[i].main.startDelayMultiplier + tempdds[i].main.duration;

            if (temp > m_timeToDespwn)
            {
                m_timeToDespwn = temp;
            }
        }

        Animator[] animator = this.GetComponentsInChildren<Animator>(true);

        for (int j = 0; animator != null && j < animator.Length; j++)
        {
            if (animator[j].runtimeAnimatorController == null) { continue; }

            AnimationClip[] animationClips = animator[j].runtimeAnimatorController.animationClips;

            for (int i = 0; animationClips != null && i < animationClips.Length; i++)
            {
                if (animationClips[i] != null && animationClips[i].wrapMode != WrapMode.Loop)
                {
                    float temp = animationClips[i].length;

                    if (temp > m_timeToDespwn)
                    {
                        m_timeToDespwn = temp;
                    }
                }
            }
        }
        isInit = true;
    }
}
