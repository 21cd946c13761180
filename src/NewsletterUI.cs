/*
 * Runs the newsletter sign-up screen. SendEmail passes the trimmed address to
 * NewsletterSignup.SendEmail, whose return value is error text, with null or empty meaning
 * success. On success, GiveBribe adds 400 cash, marks the player signed up and shows a reward
 * popup; its OK closes the popup and this screen. CloseUI also hides the options screen's
 * newsletter button once signed up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Debug = UnityEngine.Debug;

public class NewsletterUI : SingletonBehaviour<NewsletterUI>
{
    [SerializeField] Button optionsButton;
    [SerializeField] Button sendButton;
    [SerializeField] Button notNowButton;
    [SerializeField] InputField emailInput;
    [SerializeField] Text errorLabel;

    [SerializeField] Text titleText;
    [SerializeField] Text bodyText;
    [SerializeField] Text emailPlaceholderText;
    [SerializeField] Text sendButtonText;
    [SerializeField] Text notNowButtonText;

    static public NewsletterUI InstantiateScreen(bool showOptionsButton)
    {
        NewsletterUI newsletterUI = UIManager.Instance.InstantiateOnScreensContainer(
            "Prefabs/UI/NewsletterUI").GetComponent<NewsletterUI>();
        // The caller decides whether the options button is shown.
        newsletterUI.optionsButton.gameObject.SetActive(showOptionsButton);
        return newsletterUI;
    }

    public void CloseUI()
    {
        InputManager.Instance.RemoveCancelAction(CloseUI);
        Destroy(gameObject);
        // Once signed up, the newsletter button on an open options screen is hidden.
        if (MetaGame.Instance.IsNewsletterSignedUp && OptionsUI.HasInstance)
        {
            OptionsUI.Instance.newsletterButton.gameObject.SetActive(false);
        }
    }

    public void GiveBribe()
    {
        // Give the gift
        MetaGame.Instance.cash += 400;
        AudioManager.Instance.PlaySound(
            GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxCoinCollect), 1f, 1f, 0f, false, true);

        // To unify the code paths for signup, mark it before presenting the popup
        MetaGame.Instance.IsNewsletterSignedUp = true;

        // Declared before the call so the lambda can reach the popup it belongs to; OK tears down
        // the popup and then this screen.
        DefaultPopup popup = null;
        popup = UIManager.Instance.InstantiateDefaultPopup(
            Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterRewards),
            Translator.Instance.Translate(Translator.TranslatorKeys.OK),
            () => {
                popup.Deinit();
                CloseUI();
            });
    }

    protected override void Awake()
    {
        base.Awake();

        // Paired with RemoveCancelAction in CloseUI.
        InputManager.Instance.PushCancelAction(CloseUI, this);

        errorLabel.enabled = false;
        errorLabel.text = string.Empty;

        optionsButton.onClick.AddListener(CloseUI);
        sendButton.onClick.AddListener(SendEmail);
        notNowButton.onClick.AddListener(CloseUI);

        titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterTitle);
        bodyText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterBody);
        emailPlaceholderText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterEmailPlaceholder);
        sendButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterButtonSend);
        notNowButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterButtonNotNow);
    }

    void SendEmail()
    {
        string errorMessage = NewsletterSignup.SendEmail(emailInput.text.Trim());
        errorLabel.text = errorMessage;
        // The label is shown only when there is a message, and that visibility decides whether the
        // reward is given.
        errorLabel.enabled = !string.IsNullOrEmpty(errorMessage);

        if (errorLabel.enabled)
        {
            return;
        }

        GiveBribe();
    }
}
