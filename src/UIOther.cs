/*
 * Runs a settings sub-screen with a main panel and a team panel. Going back, by the Android key or
 * ButtonBack, closes the team panel first and from the main panel goes to the settings screen.
 * Show resets to the main panel. The support, policy and terms buttons open pages through an
 * external company-info manager.
 */
using MCAds;
using UnityEngine;
using UnityEngine.UI;

public class UIOther : MonoBehaviour
{
    public GameObject UIMain;
    public GameObject UITeam;

    void Start()
    {
        
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // If neither panel is active, the key does nothing.
            if (UIMain.activeSelf)
            {
                GameState.Instance.gameUI.ChangeState(gameState.Settings);
            } 
            else if (UITeam.activeSelf)
            {
                UITeam.SetActive(false);
                UIMain.SetActive(true);
            }
        }
    }

    public void Show() 
    {
        // Hiding the team panel means the screen always reopens on the main panel.
        UITeam.SetActive(false);
        UIMain.SetActive(true);
    }

    public void ButtonTeam() 
    {
        UIMain.SetActive(false);
        UITeam.SetActive(true);
    }

    public void ButtonSupport()
    {
        Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayCustomerSupportPage();
    }

    public void ButtonBug() 
    {

    }

    public void ButtonFeedback() 
    {

    }

    public void ButtonPolicy()
    {
        Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayPrivacyPolicy();
    }

    public void ButtonTerms()
    {
        Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayTermsAndConditions();
    }

    public void ButtonBack() 
    {
        if (UIMain.activeSelf)
        {
            GameState.Instance.gameUI.ChangeState(gameState.Settings);
        } 
        else if (UITeam.activeSelf)
        {
            UITeam.SetActive(false);
            UIMain.SetActive(true);
        }

    }
}
