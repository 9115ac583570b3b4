/*
 * Keeps the selected language id in a static field and persists it under the PlayerPrefs key
 * "lang". The id falls back to 1 when nothing is stored or the system language is not listed.
 */
using UnityEngine;
using UnityEngine.Events;

public class Language
{
	public static int currentLanguage = 1;
	public static UnityAction languageChangeAction;

	public static void Init()
	{
		currentLanguage = PlayerPrefs.GetInt("lang", 1);
	}

	//安装之后应该初始化国家语言
	public static void InitOnlyOnce()
	{
		// Maps the device language to an id and saves it; both Chinese variants share id 10.
		SystemLanguage sl = Application.systemLanguage;
		switch (sl)
		{
			case SystemLanguage.English:
			SetCurrentLangugae(1);
			break;
			case SystemLanguage.Spanish:
			SetCurrentLangugae(2);
			break;
			case SystemLanguage.Portuguese:
			SetCurrentLangugae(3);
			break;
			case SystemLanguage.Arabic:
			SetCurrentLangugae(4);
			break;
			case SystemLanguage.French:
			SetCurrentLangugae(5);
			break;
			case SystemLanguage.Japanese:
			SetCurrentLangugae(6);
			break;
			case SystemLanguage.German:
			SetCurrentLangugae(7);
			break;
			case SystemLanguage.Korean:
			SetCurrentLangugae(8);
			break;
			case SystemLanguage.ChineseTraditional:
			SetCurrentLangugae(10);
			break;
			case SystemLanguage.Chinese:
			SetCurrentLangugae(10);
			break;
			case SystemLanguage.Russian:
			SetCurrentLangugae(11);
			break;
			case SystemLanguage.Turkish:
			SetCurrentLangugae(12);
			break;
			case SystemLanguage.Vietnamese:
			SetCurrentLangugae(13);
			break;
			case SystemLanguage.Ukrainian:
			SetCurrentLangugae(15);
			break;
			default:
			SetCurrentLangugae(1);
			break;
		}
	}

	/// <summary>
	/// Only stores and persists the id; languageChangeAction is not raised here.
	/// </summary>
	public static void SetCurrentLangugae(int cur)
	{
		currentLanguage = cur;
		PlayerPrefs.SetInt("lang", cur);
	}
	public static void CleanUp()
	{
		// Drops every subscriber to the change action.
		languageChangeAction = null;
	}
}
