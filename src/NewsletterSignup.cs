using System;
using System.Text.RegularExpressions;

public static class NewsletterSignup
{
	public static Action<string> EmailSubmitted;

	/// <summary>
	/// Null when the address is accepted, otherwise the error text to show.
	/// </summary>
	public static string SendEmail(string email)
	{
		if (string.IsNullOrEmpty(email)) {
			return Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterErrorNoEmail);
		}
		if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) {
			return Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterErrorInvalidEmail);
		}
		if (EmailSubmitted != null) EmailSubmitted(email);
		return null;
	}
}
