/*
 * Builds a horizontal row of level nodes under centerTransform and animates it as a survival-run
 * summary. Awake creates four regular nodes and one boss node once. DisplayLevels then activates
 * the first count-1 regular nodes, appends the boss, and centers the row. It must run before
 * FillConnector, LevelComplete, LevelSelect and LevelDeath, because those index into the
 * displayedLevels list it fills. Each of those plays a clip on the chosen node and returns how
 * many seconds the caller should wait. Enabling the panel ducks the music, and disabling it
 * restores the music and hides every node.
 */
using Syvovio.GDT;
using System.Collections.Generic;
using UnityEngine;



public class SurvivalProgressPanel : MonoBehaviour
{
    public SurvivalLevelNode levelNodePrefab;
    public SurvivalLevelNode bossLevelNodePrefab;

    public Transform centerTransform;

    public GameObject completeTitle;
    public GameObject failedTitle;
    
    /// <summary>
    /// Fixed pool of regular nodes created in Awake; DisplayLevels reuses them and never creates
    /// more.
    /// </summary>
    private List<SurvivalLevelNode> levels = new List<SurvivalLevelNode>();
    /// <summary>
    /// Nodes currently shown, in order, with the boss always last; the animation methods index into
    /// this list.
    /// </summary>
    private List<SurvivalLevelNode> displayedLevels = new List<SurvivalLevelNode>();
    private SurvivalLevelNode boss;
    private float spacing = 2.5f;

    void Awake()
    {
        levels.Add(Instantiate(levelNodePrefab, centerTransform));
        levels.Add(Instantiate(levelNodePrefab, centerTransform));
        levels.Add(Instantiate(levelNodePrefab, centerTransform));
        levels.Add(Instantiate(levelNodePrefab, centerTransform));

        boss = Instantiate(bossLevelNodePrefab, centerTransform);
        

        for (int i = 0; i < levels.Count; ++i)
        {
            levels[i].transform.localScale = Vector3.one;
            // With spacing 2.5, the four nodes sit at x = 0, 2.5, 5 and 7.5.
            levels[i].transform.localPosition = new Vector3(spacing * i, 0, 0);
        }
    }

    public void HideLevels()
    {
        for (int i = 0; i < levels.Count; ++i)
        {
            levels[i].gameObject.SetActive(false);
        }
        boss.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if(completeTitle != null)
            completeTitle.SetActive(false);
        if(failedTitle != null)
            failedTitle.SetActive(false);

        // Duck the music to reduce distraction from the summary
        AudioMixerController.SetMusicMixerVolumeStatic(-7f, 1f);
    }

    void OnDisable()
    {
        if (completeTitle != null)
            completeTitle.SetActive(false);
        if (failedTitle != null)
            failedTitle.SetActive(false);

        AudioMixerController.RestoreMusicMixerVolumeStatic(1f);

        HideLevels();        
    }

    public void ShowTitle(bool complete)
    {
        if (completeTitle != null)
            completeTitle.SetActive(complete);
        if (failedTitle != null)
            failedTitle.SetActive(!complete);
    }

    public float DisplayLevels(int count, int currentLevel)
    {
        displayedLevels.Clear();

        for (int i = 0; i < levels.Count; ++i)
        {
            // The last slot belongs to the boss, so only count-1 regular nodes are shown, and
            // never more than the four in the pool. For example, count 3 shows regular nodes 0 and
            // 1, then the boss.
            if (i < (count - 1))
            {
                displayedLevels.Add(levels[i]);
                levels[i].gameObject.SetActive(true);
            }
            else
            {
                levels[i].gameObject.SetActive(false);
            }
        }
        boss.gameObject.SetActive(true);
        displayedLevels.Add(boss);

        float delay = 0;

        for(int i = 0; i < displayedLevels.Count; ++i)
        {
            // Each node reports its own setup duration, and the longest one is returned so the
            // caller can wait for all of them.
            delay = Mathf.Max(delay, displayedLevels[i].SetLevelIndex(i, currentLevel, displayedLevels.Count));
        }
        // With count 3, the boss sits at x = 5. The next line moves centerTransform by -2.5 times
        // its x scale, which centers the row on its parent.
        boss.transform.localPosition = new Vector3((count - 1) * spacing, 0, 0);
        centerTransform.localPosition = Vector3.Scale(new Vector3(-((count - 1) * spacing) * 0.5f, 0,0), centerTransform.localScale);
        
        return delay;
    }

    public float FillConnector(int index)
    {
        if (index < displayedLevels.Count)
        {
            var node = displayedLevels[index];
            node.Animator.Play(node.connectorFillClip.name);
            // Only a quarter of the clip length is returned, so the next step can start while the
            // fill is still playing.
            return node.connectorFillClip.length * 0.25f;
        }

        Debug.LogWarning("level index out of range");

        return 0;
    }

    public float LevelComplete(int index)
    {
        if (index < displayedLevels.Count)
        {
            var node = displayedLevels[index];
            node.Animator.Play(node.completeAnimation.name);
            GDTYodo1SDK.Instance.Analyze("finishSurvival", "", "");
            // Half the clip length is returned, so the following animation overlaps the end of
            // this one.
            return node.completeAnimation.length * 0.5f;
        }

        Debug.LogWarning("level index out of range");

        return 0;
    }

    public float LevelSelect(int index)
    {
        if (index < displayedLevels.Count)
        {
            var node = displayedLevels[index];
            node.Animator.Play(node.selectedAnimation.name);

            return node.selectedAnimation.length * 0.5f;
        }

        Debug.LogWarning("level index out of range");

        return 0;
    }

    public float LevelDeath(int index)
    {
        if (index < displayedLevels.Count)
        { 
            var node = displayedLevels[index];
            node.Animator.Play(node.failedAnimation.name);
            // The full clip length is returned, so the caller waits for the whole failure
            // animation before going on.
            return node.failedAnimation.length;
        }

        Debug.LogWarning("level index out of range");

        return 0;
    }
}
