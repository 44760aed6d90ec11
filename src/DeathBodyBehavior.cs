/*
 * Pops a death body in by scaling it from zero to full size over 0.15 seconds, with a random
 * rotation and one randomly chosen prop made visible.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DeathBodyBehavior : MonoBehaviour 
{
    [SerializeField]
    private List<GameObject> props;

    void Start()
    {
        transform.localScale = new Vector3();
        transform.DOScale(1, 0.15f);
        transform.Rotate(0, 0, Random.Range(0f, 360f));

        props[Random.Range(0, props.Count)].SetActive(true);
    }
}
