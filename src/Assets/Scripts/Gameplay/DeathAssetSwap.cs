/*
 * Swaps between two object sets with the Health's state: death hides aliveObjects and shows
 * deathObjects. Reset does the reverse unless enableOnReset is off. Start runs the reset once, so
 * the alive set shows from the beginning.
 */
using UnityEngine;

public class DeathAssetSwap : MonoBehaviour
{
    public Health health;
    public GameObject[] aliveObjects;
    public GameObject[] deathObjects;
    public bool enableOnReset = true;

    void Start()
    {
        // Falls back, with a warning, to a Health on this same object.
        if (health == null)
        {
            Debug.LogWarning(gameObject.name + " GetComponent<Health>()", gameObject);
            health = GetComponent<Health>();
        }

        health.onReset += OnReset;
        health.onDeath += OnDeath;
        // With enableOnReset off, the objects keep their authored active states at start.
        OnReset();
    }

    void OnReset()
    {
        if (!enableOnReset)
        {
            return;
        }

        for (int i = 0; i < aliveObjects.Length; i++)
        {
            aliveObjects[i].SetActive(true);
        }

        for (int i = 0; i < deathObjects.Length; i++)
        {
            deathObjects[i].SetActive(false);
        }

    }

    void OnDeath()
    {
        for (int i = 0; i < aliveObjects.Length; i++)
        {
            aliveObjects[i].SetActive(false);
        }

        for (int i = 0; i < deathObjects.Length; i++)
        {
            deathObjects[i].SetActive(true);
        }
    }
}
