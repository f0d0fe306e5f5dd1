/*
 * Keeps two toggle objects in step with an agreement flag held on an SDK singleton, and opens the
 * terms and policy pages. Awake shows one object and hides the other from the stored flag. Toggle
 * flips which one is shown and writes the new state back to the flag.
 */
using UnityEngine;
using Syvovio.GDT;

public class PrivacyHelpers : MonoBehaviour
{
    public GameObject select;
    public GameObject noSelect;

    public void User_Btn()
    {
        Debug.Log( "1");
        GDTYodo1SDK.Instance.OpenTerms();
    }
    public void Privicy_Btn()
    {
        Debug.Log( "2");
        GDTYodo1SDK.Instance.OpenPolicy();
    }
    void Awake()
    {


        // Both objects must be assigned before their state is set; if either is missing, Awake
        // leaves them as they are.
        if (select != null && noSelect != null)
        {
           
            select.SetActive(CheckAgreement());
            noSelect.SetActive(!CheckAgreement());
        }
    }

    public void Toggle()
    {
        Debug.Log( "toggle");

        // Toggle does no null check, so both references must be assigned before it runs. The flag
        // it stores is read back from select after the swap.
        if (select.activeSelf)
        {
           
            select.SetActive(false);
            noSelect.SetActive(true);
            GDTYodo1SDK.Instance.CheckAgreement = select.activeSelf;
        }
        else
        {
            
            if (!select.activeSelf)

            {
                select.SetActive(true);
                noSelect.SetActive(false);
                GDTYodo1SDK.Instance.CheckAgreement = select.activeSelf;
            }
        }
     
    }

    bool IsOn()
    {
        return select.activeSelf;
    }

  bool   CheckAgreement() {
        return GDTYodo1SDK.Instance.CheckAgreement  ;
    }
}
