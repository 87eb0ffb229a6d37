/*
 * Loads per-language text tables from Resources and fills keyed templates. LoadLanguage reads
 * "Languages/<lang>" as comma-separated key and value lines, plus an optional "<lang>_facts" list.
 * It then raises OnSetLanguage so subscribers such as TextSetter fetch their strings again.
 * GetText looks a key up, substitutes placeholders, and returns the key itself when no entry
 * exists.
 */
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TextManager : Singleton<TextManager>
{
	private string lastLanguage = string.Empty;

	private Dictionary<string, string> textTable;
	
	private List<string> textFacts;

	/// <summary>
	/// English is loaded at construction, so lookups work before any saved language is applied.
	/// </summary>
	protected TextManager()
	{
		LoadLanguage("en");
	}

	public delegate void TextAction();
	
    public static event TextAction OnSetLanguage;
	
	void callOnSetLanguage()
	{
		try
		{
			if (OnSetLanguage != null)
			{
				OnSetLanguage();
			} 
		} 
		catch
		{
			Logging.LogWarning("[TextManager] OnSetLanguage dropped");
		}
	}

	public void Prepare()
	{
	}

	/// <summary>
	/// An unsupported saved language is replaced by the save manager's default; a supported one
	/// that fails to load falls back to "en".
	/// </summary>
	public void RefreshLanguage()
	{
		if(!CorrectLanguage(Singleton<SaveManager>.Instance.Language))
		{
			Singleton<SaveManager>.Instance.Language = Singleton<SaveManager>.Instance.DeffaultLanguage();
		}
		else if(!LoadLanguage(Singleton<SaveManager>.Instance.Language))
		{
			Singleton<SaveManager>.Instance.Language = "en";
		}
	}
	
	public static string GetDeviceLanguage()
	{
		string s = Application.systemLanguage.ToString();
		
		Logging.Log("[TextManager] system language: " + s);
		
		if(s == "Belarusian" || 
			s == "Russian" || 
			s == "Ukrainian")
		{
			return "ru";
		}
			
		return "en";
	}
	
	bool CorrectLanguage(string language)
	{
		if(language == "ru" || language == "en")
		{
			return true;
		}
		
		return false;
	}

	public bool LoadLanguage(string language)
	{			
		if(language == string.Empty)
		{
			return false;
		}
		
		if(lastLanguage.Equals(language))
		{
			return true;
		}
		
		string textFile = "Languages/" + language;
		
		TextAsset textAsset = (TextAsset)Resources.Load(textFile, typeof(TextAsset));
		
		if(textAsset == null)
		{
			Logging.LogWarning("[TextManager] " + textFile + " file not found.");
			
			return false;
		}
		else
		{
			Logging.Log("[TextManager] loading: " + textFile);
		}
			
		// The table is cleared rather than merged, so keys missing from the new file disappear
		// instead of keeping the previous language's text.
		if(textTable == null)
		{
			textTable = new Dictionary<string, string>();
		}
		else
		{
			textTable.Clear();
		}
		
		StringReader r = new StringReader(textAsset.text);
		string s;
		
		char[] c = new char[]{','};
		
		while((s = r.ReadLine()) != null)
		{
			if( s == string.Empty || s == ",")
			{
				continue;
			}
			
			// Only the first comma separates key from value; later fields are rejoined with
			// commas, so "greet,Hi, there" gives key "greet" and value "Hi, there".
			string[] t = s.Split(c);
			
			string key = t.Length > 0 ? t[0] : string.Empty;
			
			if(key == string.Empty)
			{
				continue;
			}
			
			string value = t.Length > 1 ? t[1] : string.Empty;
			
			for(int i = 2; i < t.Length; i++)
			{
				value = value +  c[0] + t[i];
			}
			
			// A repeated key keeps the last value found in the file.
			if(textTable.ContainsKey(key))
			{
				textTable[key] = value;
			}
			else
			{
				textTable.Add(key, value);
			}
		}
		
		r.Close();
		
		
		if(textFacts == null)
		{
			textFacts = new List<string>();
		}
		else
		{
			textFacts.Clear();
		}
		
		string textFact = "Languages/" + language + "_facts";
		
		TextAsset factsAsset = (TextAsset)Resources.Load(textFact, typeof(TextAsset));
		
		// The facts file is optional; when it is absent the list stays empty and GetRandomFact
		// returns an empty string.
		if(factsAsset != null)
		{
			Logging.Log("[TextManager] loading: " + textFact);
			
			StringReader r2 = new StringReader(factsAsset.text);
			string s2;
			
			while((s2 = r2.ReadLine()) != null)
			{
				if( s2 == string.Empty || s2 == ",")
				{
					continue;
				}
				
				textFacts.Add(s2);
			}
			
			r2.Close();
		}
		else
		{
			Logging.LogWarning("[TextManager] " + textFact + " file not found.");
		}
		
		
		callOnSetLanguage();
		
		return true;
	}
	
	string GetTextFromConfig(string key, bool addEmpty)
	{
		// An unknown or null key is returned unchanged, and the trailing space is added only to
		// entries that were found.
		if(key != null && textTable != null && textTable.ContainsKey(key))
		{
			key = textTable[key];
			
			if(addEmpty)
			{
				key += " ";
			}
		}
		
		return key;
	}
	
	public string GetRandomFact()
	{	
		if(textFacts != null && textFacts.Count > 0)
		{
			System.Random random = new System.Random();
			
			int index = random.Next(textFacts.Count);

			return textFacts[index];
		}
		
		return string.Empty;
	}
	
	public string GetText(string key, string param1 = "", string param2 = "", string param3 = "", string param4 = "", string param5 = "", bool addEmpty = true)
	{		
		// Any exception, such as a null key reaching ReplaceNL, makes GetText log the key and
		// return an empty string.
		try
		{	
			key = GetTextFromConfig(key, addEmpty);
			
			key = ReplaceNL(key);
			
			key = key.Replace("#0", param1);
			key = key.Replace("#1", param2);
			key = key.Replace("#2", param3);
			key = key.Replace("#3", param4);
			key = key.Replace("#4", param5);
			
			// The #OK_0# token takes entry "ok_N", where N is param1 as an integer capped at 5, so
			// param1 "7" gives "ok_5"; a non-numeric param1 throws and GetText returns an empty
			// string.
			if(key.Contains("#OK_0#"))
			{
				int oks = Mathf.Min(Convert.ToInt32(param1), 5);
				
				string ok = GetTextFromConfig("ok_" + oks.ToString(), false);
				
				key = key.Replace("#OK_0#", ok);
			}
			
			key = key.Replace("#SOCIAL_ID#", "FB");
			key = key.Replace("#SOCIAL_NAME#", "Facebook");
			
			return key;
		}
		catch
		{
			Logging.LogWarning("[TextManager] GetText dropped\nkey: " + key);
			
			return string.Empty;
		}
	}
	
	public string ReplaceNL(string str)
	{
		return str.Replace("#NL#", NL());
	}
	
	public string ReplaceNL(string str, string symb)
	{
		return str.Replace("#NL#", symb);
	}
	
	public string NL()
	{
		return System.Environment.NewLine;
	}
}
