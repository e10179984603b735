using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled one-shot effect: Play shows it and returns it to the pool after duration seconds.
/// </summary>
public class ParticlePlayer : BMRecycler
{
    public float duration = 1f;

    public void Play()
    {
        gameObject.SetActive(true);
        StartCoroutine(CoPlay());
    }

    private IEnumerator CoPlay()
    {
        yield return new WaitForSeconds(duration);
        Recycle();
    }
}
