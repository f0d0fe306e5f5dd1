/*
 * Shows one reward case offer in the store. Each enable fills in the name and price, mounts the
 * case model or shows the sold-out marker, and restarts a countdown that plays the model's Idle
 * animation once. Whether the price or the free-box text shows is set on enable from the ad state,
 * then by the RewardCaseShopItemBoxText events registered in Awake.
 */
using UnityEngine;

public class RewardCaseShopItem : MonoBehaviour, IEventHandler
{
    public RewardCaseOffer rewardCaseOffer;
    public TMPro.TextMeshPro nameText;
    public TMPro.TextMeshPro price;
    public GameObject soldOut;
    public WeaponUIMount mount;
    public float idleDelay;
    public GameObject freeGetBoxText;
    /// <summary>
    /// Goes negative after the idle animation fires, which stops the countdown until the next
    /// enable.
    /// </summary>
    private float idleTimer;

    private void Awake()
    {
        DefenseEventManager.GetInstance().AddEventListener(DefenseEventType.RewardCaseShopItemBoxText, this);
    }

    private void OnEnable()
    {
        if (freeGetBoxText)
        {
            freeGetBoxText.SetActive(false);
        }
        SetStateForText();
        nameText.SetText(rewardCaseOffer.rewardCase.GetLocalisedName());
        price.SetText(rewardCaseOffer.GetLocalizedPriceString());
        if (rewardCaseOffer.rewardCase.rewards.TotalOfTeir >= rewardCaseOffer.rewardCase.rewards.totalOfTeir)
        {
            mount.MountInstanceOfPrefab(rewardCaseOffer.rewardCase.gameObject, false);
            soldOut.SetActive(false);
        }
        else
        {
            soldOut.SetActive(true);
        }
        idleTimer = idleDelay;
    }

    private void Update()
    {
        if (idleTimer >= 0)
        {
            // Unscaled time keeps the countdown running while the game's time scale is paused.
            idleTimer -= Time.unscaledDeltaTime;
            if (idleTimer < 0)
            {
                PlayIdle();
            }
        }
    }

    private void PlayIdle()
    {
        Animator anim = mount.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("Idle");
        }
    }

    private void OnDisable()
    {
        mount.ClearWeaponMount();
    }

    public void OnClick()
    {
        SpecialOfferManager.ShowOffer(rewardCaseOffer, "store purchase");
    }

    public void OnEvent(DefenseEventType type, object data)
    {
        if (freeGetBoxText == null)
        {
            return;
        }

        if (type == DefenseEventType.RewardCaseShopItemBoxText)
        {
            // data must be a boxed int or the cast throws; a positive value swaps the price for
            // the free-box text.
            if ((int)data > 0)
            {
                freeGetBoxText.SetActive(true);
                this.price.enabled = false;
            }
            else
            {
                this.price.enabled = true;
                freeGetBoxText.SetActive(false);
            }
        }

        Debug.Log("test");
    }


    private void SetStateForText()
    {
        if (freeGetBoxText == null)
        {
            return;
        }

        if (AdManager.GetInstance().WatchADTimers > 0)
        {
            freeGetBoxText.SetActive(true);
            this.price.enabled = false;
        }
        else
        {
            // GetInt gives 0 for a missing key, so only a stored 1 shows the price; otherwise the
            // free-box text stays, as it does when WatchADTimers is positive.
            if (PlayerPrefs.GetInt("ADFullToday") == 1)
            {
                this.price.enabled = true;
                freeGetBoxText.SetActive(false);
                return;
            }

            this.price.enabled = false;
            freeGetBoxText.SetActive(true);
        }
    }
}
