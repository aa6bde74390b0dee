// The game's texts (English), by number code and by key.
using System.Collections.Generic;

/// <summary>
/// Holds two separate tables: texts looked up by number code and texts looked up by string key. A
/// missing code or key yields an empty string instead of an error, so a missing text shows as
/// blank.
/// </summary>
public static class TextData
{
	/// <summary>
	/// Each constant's value equals its own name. Callers pass the constant, so a misspelt key
	/// fails to compile instead of silently yielding an empty text.
	/// </summary>
	public const string abtest_ad_error_title = "abtest_ad_error_title";
	public const string abtest_ad_error_message = "abtest_ad_error_message";
	public const string button_text_ok = "button_text_ok";
	public const string dialog_button_ok = "dialog_button_ok";
	public const string clear_dialog_title_congrat = "clear_dialog_title_congrat";
	public const string clear_dialog_header_level_unlock = "clear_dialog_header_level_unlock";
	public const string clear_dialog_body_review_request_body = "clear_dialog_body_review_request_body";
	public const string info_dialog_title_thank_you = "info_dialog_title_thank_you";
	public const string info_dialog_title_thank_you_special_message = "info_dialog_title_thank_you_special_message";
	public const string info_dialog_message_complete_pack_get = "info_dialog_message_complete_pack_get";
	public const string new_world_add_dialog_title = "new_world_add_dialog_title";
	public const string new_world_add_dialog_message = "new_world_add_dialog_message";
	public const string restore_button_text = "restore_button_text";
	public const string result_dialog_share_text = "result_dialog_share_text";

	// Clear dialog codes (405-414) are formatted with {0} this level's number, {1} the next one's, {2} the hint points held.
	static readonly Dictionary<int, string> Texts = new Dictionary<int, string> {
		// Home
		{ 1, "Can you connect every line in one stroke? Play 1LINE! #1LINE" },
		// Daily bonus, common buttons
		{ 100, "Daily Bonus" },
		{ 101, "OK" },
		// Locked level dialog: 202 is {0} the level to unlock, {1} the level before it
		{ 200, "LOCKED" },
		{ 201, "Write a review to unlock this level for free, or unlock it right now." },
		{ 202, "Clear 25 stages of {1} to unlock {0}.\nOr unlock it right now!" },
		{ 204, "Review" },
		{ 205, "Unlock" },
		{ 206, "Close" },
		// Pause dialog, recommended apps
		{ 300, "Resume" },
		{ 301, "Stage Select" },
		{ 302, "Home" },
		{ 303, "Recommended Apps" },
		// Clear dialogs
		{ 401, "Level Complete!" },
		{ 402, "All stages cleared!" },
		{ 405, "Enjoying 1LINE?" },
		{ 406, "You are doing great!" },
		{ 407, "Unlock LEVEL {1} for free!" },
		{ 408, "Write a review and LEVEL {1} opens right away." },
		{ 409, "Hint Point Get!" },
		{ 410, "You now have {2} hint points." },
		{ 411, "Lucky Chance!" },
		{ 412, "Watch a short video and get 1 hint point!" },
		{ 413, "If you like 1LINE, please rate it in the store. Your review helps us make new stages!" },
		{ 414, "Watch Video" },
		// Shop
		{ 502, "{0} Free Hint" },
		// Tutorials
		{ 600, "Got it!" },
		{ 601, "Trace every line in one stroke!" },
		{ 602, "Arrow lines go one way only!" },
		{ 603, "Double lines must be traced twice!" },
		// Information
		{ 700, "No Video Available" },
		{ 701, "There is no video to watch right now. Please try again later." },
		{ 702, "We Are Sorry" },
		{ 703, "Sorry for the trouble. Please accept some hint points as our apology." },
		{ 704, "Thank You for Updating!" },
		{ 705, "As a thank-you, 5 hint points have been added." },
		{ 706, "Hint Point Added" },
		// Result dialog congratulations (one picked at random)
		{ 800, "Great!" },
		{ 801, "Excellent!" },
		{ 802, "Perfect!" },
		{ 803, "Awesome!" },
		{ 804, "Brilliant!" },
		{ 805, "Amazing!" },
		{ 806, "Fantastic!" },
		// Errors, restore
		{ 900, "Network Error" },
		{ 901, "Could not connect to the network. Please check your connection and try again." },
		{ 902, "Purchase Error" },
		{ 903, "The purchase could not be completed. Please try again later." },
		{ 904, "Restore Complete" },
		{ 905, "Your purchases have been restored." },
	};

	/// <summary>
	/// Keyed by the constants above. Adding a key means adding both a constant and an entry here.
	/// </summary>
	static readonly Dictionary<string, string> KeyTexts = new Dictionary<string, string> {
		{ abtest_ad_error_title, "Ad Error" },
		{ abtest_ad_error_message, "The ad could not be shown. Please try again later." },
		{ button_text_ok, "OK" },
		{ dialog_button_ok, "OK" },
		{ clear_dialog_title_congrat, "Congratulations!" },
		{ clear_dialog_header_level_unlock, "{0} is now unlocked!" },
		{ clear_dialog_body_review_request_body, "If you like 1LINE, please rate it in the store. Your review helps us make new stages!" },
		{ info_dialog_title_thank_you, "Thank You!" },
		{ info_dialog_title_thank_you_special_message, "Thank you for playing 1LINE all this time! Please enjoy the new stages." },
		{ info_dialog_message_complete_pack_get, "Every level is unlocked, ads are removed and {0} hint points have been added." },
		{ new_world_add_dialog_title, "New World!" },
		{ new_world_add_dialog_message, "A new world, LUMINOUS, has arrived! Find it on the next page of the level select." },
		{ restore_button_text, "Restore Purchases" },
		{ result_dialog_share_text, "I cleared {0} in 1LINE! #1LINE" },
	};

	/// <summary>
	/// An unknown code returns an empty string rather than throwing.
	/// </summary>
	public static string Text (int code)
	{
		string text;
		return Texts.TryGetValue (code, out text) ? text : string.Empty;
	}

	/// <summary>
	/// Format(202, "LEVEL 3", "LEVEL 2") gives "Clear 25 stages of LEVEL 2 to unlock LEVEL 3."
	/// followed by the second line. An unknown code formats an empty string, so it returns empty.
	/// Passing fewer arguments than a placeholder needs makes string.Format throw a
	/// FormatException.
	/// </summary>
	public static string Format (int code, params object[] args)
	{
		return string.Format (Text (code), args);
	}

	/// <summary>
	/// An unknown key returns an empty string, just as Text does for codes.
	/// </summary>
	public static string TextByKey (string key)
	{
		string text;
		return KeyTexts.TryGetValue (key, out text) ? text : string.Empty;
	}

	/// <summary>
	/// clear_dialog_header_level_unlock with "LEVEL 2" gives "LEVEL 2 is now unlocked!". An unknown
	/// key gives an empty string, and missing arguments throw as they do in Format.
	/// </summary>
	public static string FormatByKey (string key, params object[] args)
	{
		return string.Format (TextByKey (key), args);
	}
}
