/*
 * Wraps the ES2 save library in a lazily created singleton, with static helpers that save, load
 * and check strings, ints, string lists and string dictionaries. Each value is addressed by a path
 * built from a platform-dependent root, an optional account folder, a file name, and a tag added
 * as a "?tag=" suffix, so one file can hold many tagged entries. Account files sit in a
 * per-account subfolder, while common files are shared by every account. Each operation builds
 * fresh encryption settings whose password comes from GetPassWord, which is the device's unique
 * identifier.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EasySaveManager {

	public  EasySaveManager() { }

	/// <summary>
	/// Created on the first GetInstance call. The class keeps no instance data, so an instance made
	/// through the public constructor behaves the same as the singleton.
	/// </summary>
	private static EasySaveManager _instance = null;
	public static EasySaveManager GetInstance() {
		if (_instance == null) {
			_instance = new EasySaveManager();
		}
		return _instance;
	}

	private string SwitchToInfoFileAddress(string _acc, string _fileName, string tag) {//每个account对应的文件都单独存在一个地方
        string address = string.Empty;
        // Only an empty string is rejected, and it yields an empty address. A null account is not
        // caught here; concatenation treats it as empty text.
        if (_acc == string.Empty) {
            Debug.LogError("Null Account!");
            return address;
        }
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            // Example: in the editor, account "a1", file "Save" and tag "coins" give
            // persistentDataPath + "/Resources/a1/Save.bytes?tag=coins".
            address = Application.persistentDataPath + "/Resources/" + _acc + "/" + _fileName + ".bytes?tag=" + tag;
        } else if (Application.platform == RuntimePlatform.Android) {
            address = Application.persistentDataPath + "/Resources/" + _acc + "/" + _fileName + ".bytes?tag=" + tag;
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            // On iOS the folder under persistentDataPath is "/Raw/" instead of "/Resources/".
            address = Application.persistentDataPath + "/Raw/" + _acc + "/" + _fileName + ".bytes?tag=" + tag;
        } else {
            // Platforms not listed above root the path at Application.dataPath rather than
            // persistentDataPath.
            address = Application.dataPath + "/Resources/" + _acc + "/" + _fileName + ".bytes?tag=" + tag;
        }
        return address;
    }

	/// <summary>
	/// Uses the same layout as SwitchToInfoFileAddress without the account folder, so these entries
	/// are shared across accounts.
	/// </summary>
	private string SwitchToCommonFileAddress(string _fileName, string tag) {
        string address = string.Empty;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            address = Application.persistentDataPath + "/Resources/" + _fileName + ".bytes?tag=" + tag;
		} else if (Application.platform == RuntimePlatform.Android) {
			address = Application.persistentDataPath + "/Resources/" + _fileName + ".bytes?tag=" + tag;
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            address = Application.persistentDataPath + "/Raw/" + _fileName + ".bytes?tag=" + tag;
        } else {
			address = Application.dataPath + "/Resources/" + _fileName + ".bytes?tag=" + tag;
		}
        return address;
    }
    

	/// <summary>
	/// Returns the device unique identifier, which every other operation uses as the encryption
	/// password. On the way it makes sure a "password" common file holds that identifier.
	/// </summary>
	private string GetPassWord() {

		string defaultPassWord = SystemInfo.deviceUniqueIdentifier;
		// The device identifier is also the tag, so the stored entry is keyed per device id.
		string Address = SwitchToCommonFileAddress("password", defaultPassWord);
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = defaultPassWord;
		if (ES2.Exists(Address, settings)) {//当前用户已存在密码文件
			string password = ES2.Load<string>(Address, settings);
			// A matching stored value needs no write.
			if (password == defaultPassWord) {

			} else {//密码不一致，需更新

			    // The new value is written before SaveCommonString runs. That call re-enters
			    // GetPassWord, which now finds a match and returns without recursing further.
			    ES2.Save<string>(defaultPassWord, Address, settings);
                SaveCommonString("1", FileEnum.CommonInfo.ToString(), "NewPassWord");//已经取新密码
            }
            // Every branch returns the current device identifier, whatever value was stored
            // before.
            return defaultPassWord;
        } else {
            ES2.Save<string>(defaultPassWord, Address, settings);
            return defaultPassWord;
		}
	}

	/// <summary>
	/// These static members only forward to the singleton instance.
	/// </summary>
	public static void SaveString(string str, string _acc, string _fileName, string tag) {
		GetInstance().SavingString (str, _acc, _fileName, tag);
	}

	public static string LoadString(string _acc, string _fileName, string tag) {
		return GetInstance().GetString(_acc, _fileName, tag);
	}

	public static void SaveCommonString(string str, string _fileName, string tag) {
		GetInstance().SavingCommonString(str, _fileName, tag);
	}

	public static string LoadCommonString(string _fileName, string tag) {
		return GetInstance().GetCommonString(_fileName, tag);
	}

	public static void SaveInt(int _int, string _acc, string _fileName, string tag) {
		GetInstance().SavingInt(_int, _acc, _fileName, tag);
	}

	public static int LoadInt(string _acc, string _fileName, string tag) {
		return GetInstance().GetInt(_acc, _fileName, tag);
	}

	public static void SaveCommonStringList(List<string> strList, string _fileName, string tag) {
		GetInstance().SavingCommonStringList(strList, _fileName, tag);
	}

	public static List<string> LoadCommonStringList(string _fileName, string tag) {
		return GetInstance().GetCommonStringList(_fileName, tag);
	}

	public static void SaveDic(Dictionary<string, string> _dic, string _acc, string _fileName, string tag) {
		GetInstance().SavingDic(_dic, _acc, _fileName, tag);
	}

	public static Dictionary<string, string> LoadDic(string _acc, string _fileName, string tag) {
		return GetInstance().GetDic(_acc, _fileName, tag);
	}

	public static void SaveCommomDic(Dictionary<string, string> _dic, string _fileName, string tag) {
		GetInstance().SavingCommomDic(_dic, _fileName, tag);
	}

	public static Dictionary<string, string> LoadCommonDic(string _fileName, string tag) {
		return GetInstance().GetCommonDic(_fileName, tag);
	}

	public static bool IsInfoExist(string _acc, string _fileName, string tag) {
		return GetInstance().InfoFileExist(_acc, _fileName, tag);
	}

	public static bool IsCommonInfoExist(string _fileName, string tag) {
		return GetInstance().CommonFileExist(_fileName, tag);
	}

	/// <summary>
	/// Each save fetches the password first, which also reads and may write the password file.
	/// </summary>
	private void SavingString(string str, string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
		settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
            ES2.Save<string>(str, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
      
	}

	private string GetString(string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string str = string.Empty;
            string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
            str = ES2.Load<string>(Address, settings);
            return str;
        } catch (PlayerPrefsException) {
            return string.Empty;
        }
	}

	private void SavingCommonString(string str, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
		settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToCommonFileAddress(_fileName,tag);
            ES2.Save<string>(str, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private string GetCommonString(string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
		settings.encryptionPassword = GetPassWord ();

        try {
            string str = string.Empty;
            string Address = SwitchToCommonFileAddress(_fileName, tag);
            str = ES2.Load<string>(Address, settings);
            return str;
        } catch (PlayerPrefsException) {
            return string.Empty;
        }
	}

	private void SavingInt(int _int, string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
		settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
            ES2.Save<int>(_int, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private int GetInt(string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();
		
		// Unlike the string loaders, this one has no try block, so load errors propagate. The 0 is
		// always replaced by the loaded value.
		int _int = 0;
        string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
		_int = ES2.Load<int> (Address, settings);
		return _int;
	}

	private void SavingCommonStringList(List<string> strList, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToCommonFileAddress(_fileName, tag);
            // The ES2 list overload is used here, with the type argument naming the element type.
            ES2.Save<string>(strList, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private List<string> GetCommonStringList(string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();
		
		// The empty list is discarded, because LoadList's result replaces it.
		List<string> strList = new List<string> ();
        string Address = SwitchToCommonFileAddress(_fileName, tag);
		strList = ES2.LoadList<string> (Address, settings);
		return strList;
	}

	/// <summary>
	/// Loads a list of string dictionaries from an account file. Like the other non-string loaders
	/// it has no exception handling.
	/// </summary>
	private List<Dictionary<string, string>> GetListDic(string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

		List<Dictionary<string, string>> dicList = new List<Dictionary<string, string>> ();
        string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
		dicList = ES2.LoadList<Dictionary<string, string>> (Address, settings);
		return dicList;
	}

	private void SavingListDic(List<Dictionary<string, string>> _dicList, string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
            // The type argument is the dictionary element type of the saved list.
            ES2.Save<Dictionary<string, string>>(_dicList, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private List<Dictionary<string, string>> GetCommonListDic(string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

		List<Dictionary<string, string>> dicList = new List<Dictionary<string, string>> ();
        string Address = SwitchToCommonFileAddress(_fileName, tag);
		dicList = ES2.LoadList<Dictionary<string, string>> (Address, settings);
		return dicList;
	}

	private void SavingCommonListDic(List<Dictionary<string, string>> _dicList, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToCommonFileAddress(_fileName, tag);
            ES2.Save<Dictionary<string, string>>(_dicList, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private Dictionary<string, string> GetDic(string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

		Dictionary<string, string> dic = new Dictionary<string, string> ();
        string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
		dic = ES2.LoadDictionary<string, string> (Address, settings);
		return dic;
	}

	private void SavingDic(Dictionary<string, string> _dic, string _acc, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToInfoFileAddress(_acc, _fileName, tag);
            // The two type arguments pick ES2's dictionary overload and name the key and value
            // types.
            ES2.Save<string, string>(_dic, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private void SavingCommomDic(Dictionary<string, string> _dic, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

        try {
            string Address = SwitchToCommonFileAddress(_fileName, tag);
            ES2.Save<string, string>(_dic, Address, settings);
        } catch (PlayerPrefsException e) {
            Debug.LogWarning("Can Not Save : " + e.Message);
        }
	}

	private Dictionary<string, string> GetCommonDic(string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();

		// The new dictionary is replaced by LoadDictionary's result.
		Dictionary<string, string> dic = new Dictionary<string, string> ();
        string Address = SwitchToCommonFileAddress(_fileName, tag);
		dic = ES2.LoadDictionary<string, string> (Address, settings);
		return dic;
	}

	/// <summary>
	/// Builds the same settings and path as a load, then asks ES2 whether that tagged entry exists.
	/// </summary>
	private bool InfoFileExist(string _id, string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
        settings.encryptionPassword = GetPassWord ();
		
		bool isExisting = false;
        string Address = SwitchToInfoFileAddress(_id, _fileName, tag);
		isExisting = ES2.Exists (Address, settings);

		return isExisting;
	}

	private bool CommonFileExist(string _fileName, string tag) {
		ES2Settings settings = new ES2Settings ();
		settings.encrypt = true;
		settings.encryptionPassword = GetPassWord ();
		
		bool isExisting = false;
        string Address = SwitchToCommonFileAddress(_fileName, tag);
        isExisting = ES2.Exists (Address, settings);

		return isExisting;
	}

    /// <summary>
    /// Removes ES2's default folder in one call instead of deleting individual account or common
    /// entries.
    /// </summary>
    public static void ClearES() {
        ES2.DeleteDefaultFolder();
    }
}
