/*
 * Runs a menu screen: on start it resets the time scale and types the credit lines into the
 * attached Text one character at a time. Its buttons open a how-to-play window paged by
 * NextButtonClick, quit the app, or store a game mode in PlayerPrefs and load scene index 1.
 * HowToPlay must run before NextButtonClick, because it resets both page indexes to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditScroll : MonoBehaviour
{
    public List<string> Credits;
    private Text thisText;
    public float typeDelay;

    public float sentenceDelay;

    public bool Loop;

    public List<GameObject> HowToPlayTexts;
    public List<GameObject> HowToPlayImages;

    public Button NextButton;
    private int textsIndex;
    private int imagesIndex;
    public GameObject HowToPlayWindow;
    public GameObject OnlinePanel;
    void Start()
    {
        // Restores normal time, because the WaitForSeconds calls in the credit coroutine scale
        // with Time.timeScale and would stall at 0.
        Time.timeScale = 1;

        thisText = GetComponent<Text>();
        StartCoroutine(ScrollCredits());
    }
    void ShowAdvertisement()
    {
        FGLEnhance.ShowInterstitialAd("default");
    }
    public void HowToPlay()
    {
        ShowAdvertisement();
        HowToPlayWindow.SetActive(true);
        HowToPlayImages[0].SetActive(true);
        HowToPlayTexts[0].SetActive(true);
        textsIndex = 0;
        imagesIndex = 0;
    }
    public void NextButtonClick()
    {
        // Text and image pages advance separately, and only the last image page closes the window.
        // With 3 images, clicks one and two move to images 1 and 2, and click three hides image 2
        // and closes the window.
        if (textsIndex < HowToPlayTexts.Count - 1)
        {
            HowToPlayTexts[textsIndex].SetActive(false);
            textsIndex++;
            HowToPlayTexts[textsIndex].SetActive(true);
        }
        else if (textsIndex == HowToPlayTexts.Count - 1)
        {
            HowToPlayTexts[textsIndex].SetActive(false);
        }

        if (imagesIndex < HowToPlayImages.Count - 1)
        {
            HowToPlayImages[imagesIndex].SetActive(false);
            imagesIndex++;
            HowToPlayImages[imagesIndex].SetActive(true);
        }
        else if (imagesIndex == HowToPlayImages.Count - 1)
        {
            HowToPlayImages[imagesIndex].SetActive(false);
            HowToPlayWindow.SetActive(false);
        }
    }
    public void ExitButton()
    {
        Debug.Log("Quit");
        Application.Quit();
    }
    public void SinglePlayerClick()
    {
        StartBoard(2);
    }
    public void AIPlayerClick()
    {
        StartBoard(1);
    }
    void StartBoard(int gameMode)
    {
        //keeps APIManager alive across scenes
        GameObject.FindWithTag("APIManager").transform.parent = null;
        DontDestroyOnLoad(GameObject.FindWithTag("APIManager"));


        FGLEnhance.ShowInterstitialAd("default");
        // The mode is read by the loaded scene: 2 chooses single player, 1 play against the AI.
        PlayerPrefs.SetInt("GameMode", gameMode);
        GetComponent<AudioSource>().Play();
        SceneManager.LoadScene(1);
    }
    IEnumerator ScrollCredits()
    {
        // Loop is checked only after the whole Credits list has been typed, and if it is false at
        // start nothing is shown.
        while (Loop)
        {
            foreach (string line in Credits)
            {
                thisText.text = string.Empty;
                char[] currentLine = line.ToCharArray();
                for (int i = 0; i < currentLine.Length; i++)
                {
                    // Each character adds one typeDelay wait, so a 10-character line takes 10 ×
                    // typeDelay, then sentenceDelay more.
                    thisText.text += currentLine[i];
                    yield return new WaitForSeconds(typeDelay);
                }

                yield return new WaitForSeconds(sentenceDelay);
            }
        }
    }
}
