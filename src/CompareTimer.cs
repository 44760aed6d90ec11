/*
 * Every hashCompareTime seconds, checks the configured weapons with the hash comparer. A mismatch
 * logs a warning and records the player as a cheater in storage. The loop runs from Start until
 * the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class CompareTimer : MonoBehaviour
{
    private float time;
    private HashComparer comparer;

    void Start()
    {
        time = ServiceProvider.GetSettings().hashCompareTime;
        comparer = ServiceProvider.GetHashComparer();

        StartCoroutine(CheckWeaponHash());
    }

    IEnumerator CheckWeaponHash()
    {
        while (true)
        {
            yield return new WaitForSeconds(time);
            CompareHash();
        }
    }

    private void CompareHash()
    {
        if (comparer.CompareAll(ServiceProvider.GetSettings().weaponSystem.weapons))
        {
            Debug.LogWarning("APPLY HASH");
        }
        else
        {
            Debug.LogWarning("WRONG, CLOSE APPLICATION");
            ServiceProvider.GetStorage().RememberAsCheater();
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }
}
