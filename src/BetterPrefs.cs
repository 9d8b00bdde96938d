/*
 * Keeps an in-memory cache of string preferences on top of Unity's PlayerPrefs, with static typed
 * accessors that convert values to and from strings. A single scene component holds the cache, and
 * each static method returns its default or does nothing until that component's Awake has set the
 * instance. Reads create a cache entry that loads the stored value or writes the default. Writes
 * change the cache and then either push to PlayerPrefs at once or queue the key for ForceSave,
 * which runs on a timer, while pause and quit push every cached entry. When encryption is on, both
 * names and values pass through Encrypt before storage.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BetterPrefs : MonoBehaviour
{
	#region Classes


	/// <summary>
	/// Thrown when stored text cannot be parsed as the requested type, or when a toggle or
	/// increment targets a key that is neither cached nor stored.
	/// </summary>
	public class BetterPrefsException : Exception
	{
		public BetterPrefsException()
		{

		}


		public BetterPrefsException(string message)
			: base(message)
		{

		}
	}


	/// <summary>
	/// Cache entry for one preference, holding its value as a string; the plain key is kept, and
	/// the encrypted storage name is recomputed on every access.
	/// </summary>
	class Pref
	{
		string key;

		/// <summary>
		/// Copied from the instance at construction, so the entry keeps the storage mode it was
		/// created with.
		/// </summary>
		public bool encrypted;

		/// <summary>
		/// False until the value is first read or assigned; only the first read re-syncs from
		/// PlayerPrefs, and later reads use _value alone.
		/// </summary>
		bool requested;
		string _value;


		/// <summary>
		/// With force false, a stored value wins and v is only a fallback written when nothing is
		/// stored; with force true, v overwrites storage at once. Getters pass false so defaults
		/// never replace saved data, and setters pass true. Needs a non-null instance, which every
		/// caller checks first.
		/// </summary>
		public Pref(string key, object v, bool force)
		{
			encrypted = instance.Encrypted;

			this.key = key;
			requested = false;


			if (!encrypted)
			{
				if (PlayerPrefs.HasKey (key) && !force)
					_value = PlayerPrefs.GetString (key);
				else
				{
					_value = v.ToString ();
					PlayerPrefs.SetString (key, _value);
				}
			}
			else
			{
				// Both the name and the value are encrypted, so the stored name differs from the
				// plain key.
				if (PlayerPrefs.HasKey (Encrypt (key)) && !force)
					_value = Decrypt (PlayerPrefs.GetString (Encrypt (key)));
				else
				{
					_value = v.ToString ();
					PlayerPrefs.SetString (Encrypt (key), Encrypt (_value));
				}
			}
		}


		public string value
		{
			get
			{
				// The first read picks up a stored value, or writes the cached one back if the key
				// has left storage since construction.
				if (!requested)
				{
					if (!encrypted)
					{
						if (PlayerPrefs.HasKey (key))
							_value = PlayerPrefs.GetString (key);
						else
							PlayerPrefs.SetString (key, _value);
					}
					else
					{
						if (PlayerPrefs.HasKey (Encrypt (key)))
							_value = Decrypt (PlayerPrefs.GetString (Encrypt (key)));
						else
							PlayerPrefs.SetString (Encrypt (key), Encrypt (_value));
					}
				}

				requested = true;
				return _value;
			}
			set
			{
				// Marking the entry as requested stops a later first read from replacing this
				// unsaved value with the older stored one.
				requested = true;
				_value = value;
			}
		}


		/// <summary>
		/// Writes the cached value under the plain or encrypted name; ForceSave, the immediate-save
		/// setters, and pause and quit all go through here.
		/// </summary>
		public void SaveToDisk()
		{
			if (!encrypted)
			{
				PlayerPrefs.SetString (key, _value);
			}
			else
			{
				PlayerPrefs.SetString (Encrypt (key), Encrypt (_value));
			}
		}
	}


	#endregion


	#region Variables

	/// <summary>
	/// Set by the first Awake; while null, every accessor returns its default or does nothing.
	/// </summary>
	static BetterPrefs _instance = null;
	public static BetterPrefs instance
	{
		get
		{
			return _instance;
		}
	}


	/// <summary>
	/// Switching this changes the names prefs are stored under, so values saved in the other mode
	/// are not found and getters fall back to defaults.
	/// </summary>
	[SerializeField] bool Encrypted = true;
	/// <summary>
	/// Seconds between ForceSave calls; 0 or a negative value turns the timer off.
	/// </summary>
	[Tooltip("0 -> no auto save")][SerializeField] int AutoSaveInterval = 20;


	/// <summary>
	/// Cache keyed by the plain key; entries are added on the first get or set and removed only by
	/// DeleteKey.
	/// </summary>
	Dictionary<string, Pref> Preferences = new Dictionary<string, Pref> ();

	/// <summary>
	/// Keys set without saveToDisk whose new value lives only in the cache until ForceSave writes
	/// it.
	/// </summary>
	static List<string> changedPrefs = new List<string>();

	#endregion


	/// <summary>
	/// Keeps one instance: a later copy removes only its own component. With the default of 20, the
	/// timer first saves after 20 seconds and then every 20 seconds.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			Preferences = new Dictionary<string, Pref>();

			if (AutoSaveInterval > 0)
				InvokeRepeating ("ForceSave", AutoSaveInterval, AutoSaveInterval);
		}
		else
		{
			Destroy (this);
		}
	}


	/// <summary>
	/// Writes only queued keys; a key deleted after being queued is skipped because it is no longer
	/// cached.
	/// </summary>
	public void ForceSave()
	{
		if (Preferences == null || changedPrefs.Count == 0)
			return;
		
		foreach (string key in changedPrefs)
			if (Preferences.ContainsKey (key))
				Preferences [key].SaveToDisk ();

		changedPrefs.Clear ();
	}


	#region Accessors

	// Get
	public static int GetInt(string key, int defaultValue = 0)
	{
		// Without an instance, the default is returned and nothing is stored.
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;

		// A first read stores the default in PlayerPrefs through Pref's constructor if no value is
		// saved yet.
		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue, false));

		int t = 0;
		if (int.TryParse (instance.Preferences [key].value, out t))
			return t;

		// Reached when the stored text is not an int, e.g. a key set by SetFloat to 1.5 or by
		// SetString to other text.
		throw new BetterPrefsException ("GetInt - cannot parse " + key + " to int");
	}


	public static long GetLong (string key, long defaultValue = 0)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;

		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue, false));

		long t = 0;
		if (long.TryParse (instance.Preferences [key].value, out t))
			return t;

		throw new BetterPrefsException ("GetLong - cannot parse " + key + " to long");
	}


	public static float GetFloat(string key, float defaultValue = 0)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;
		
		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue, false));

		float t = 0;
		// Float text is written and parsed with the current culture, so a value saved under one
		// decimal separator may not read back as the same number under another.
		if (float.TryParse (instance.Preferences [key].value, out t))
			return t;

		throw new BetterPrefsException ("GetFloat - cannot parse " + key + " to float");
	}


	public static string GetString(string key, string defaultValue = "")
	{
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;
		
		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue, false));

		// Never throws on content, since any stored string is a valid result.
		return instance.Preferences [key].value;
	}


	public static DateTime GetDateTime(string key, DateTime defaultValue)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;
		
		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue, false));

		// TryParse overwrites the DateTime.Now start value either way; on failure the method
		// throws instead of returning it.
		DateTime t = DateTime.Now;
		if (DateTime.TryParse (instance.Preferences [key].value, out t))
			return t;

		throw new BetterPrefsException ("GetDateTime - cannot parse " + key + " to DateTime");
	}


	public static bool GetBool(string key, bool defaultValue = true)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return defaultValue;
		
		if (!instance.Preferences.ContainsKey (key))
			instance.Preferences.Add (key, new Pref (key, defaultValue?"1":"0", false));

		string v = instance.Preferences [key].value;
		if (v.Equals ("1") || v.Equals ("0"))
			return v.Equals ("1");

		throw new BetterPrefsException ("GetBool - cannot parse " + key + " to bool");
	}


	// Set
	public static void SetString(string key, string val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		// An existing entry changes only in memory, while a new key is written to PlayerPrefs at
		// once because force is true.
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val;
		else
			instance.Preferences.Add (key, new Pref (key, val, true));

		// Either save now or queue the key once for ForceSave.
		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	public static void SetDateTime(string key, DateTime val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val.ToString();
		else
			instance.Preferences.Add (key, new Pref (key, val, true));

		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	/// <summary>
	/// Stores "1" for true and "0" for false, the only forms GetBool and ToggleBool accept.
	/// </summary>
	public static void SetBool(string key, bool val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val?"1":"0";
		else
			instance.Preferences.Add (key, new Pref (key, val?"1":"0", true));

		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else
			changedPrefs.Add (key);

		if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	public static void ToggleBool(string key, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (!instance.Preferences.ContainsKey (key))
		{
			// A key found only in storage gets an entry whose "0" is just a fallback, since force
			// false reads the stored value. A key missing everywhere throws rather than being
			// created.
			if (HasKey (key))
				instance.Preferences.Add (key, new Pref (key, "0", false));
			else
				throw new BetterPrefsException ("ToggleBool - bool " + key + " not found");
		}

		string v = instance.Preferences [key].value;
		if (v.Equals ("1") || v.Equals ("0"))
		{
			// E.g. stored "1" becomes "0"; any other text throws below.
			instance.Preferences [key].value = v.Equals ("1")?"0":"1";

			if (saveToDisk)
				instance.Preferences [key].SaveToDisk ();
			else if (!changedPrefs.Contains (key))
				changedPrefs.Add (key);
		}
		else
			throw new BetterPrefsException ("ToggleBool - cannot parse " + key + " to bool");
	}


	public static void SetInt(string key, int val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val.ToString();
		else
			instance.Preferences.Add (key, new Pref (key, val, true));

		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	public static void SetFloat(string key, float val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val.ToString();
		else
			instance.Preferences.Add (key, new Pref (key, val, true));

		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	public static void SetLong(string key, long val, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (instance.Preferences.ContainsKey (key))
			instance.Preferences [key].value = val.ToString();
		else
			instance.Preferences.Add (key, new Pref (key, val, true));

		if (saveToDisk)
			instance.Preferences [key].SaveToDisk ();
		else if (!changedPrefs.Contains (key))
			changedPrefs.Add (key);
	}


	// Modifiers
	public static void IncrementInt(string key, int step = 1, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (!instance.Preferences.ContainsKey (key))
		{
			if (HasKey (key))
				instance.Preferences.Add (key, new Pref (key, 0, false));
			else
				throw new BetterPrefsException ("IncrementInt - int " + key + " not found");
		}

		int t = 0;
		if (int.TryParse (instance.Preferences [key].value, out t))
		{
			// E.g. stored "5" with step 2 becomes "7"; int overflow wraps in C#'s default
			// unchecked context.
			instance.Preferences [key].value = (t + step).ToString();

			if (saveToDisk)
				instance.Preferences [key].SaveToDisk ();
			else if (!changedPrefs.Contains (key))
                changedPrefs.Add(key);
        }
        else
			throw new BetterPrefsException ("IncrementInt - cannot parse " + key + " to int");
	}


	public static void IncrementFloat(string key, float step = 1, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (!instance.Preferences.ContainsKey (key))
		{
			if (HasKey (key))
				instance.Preferences.Add (key, new Pref (key, 0f, false));
			else
				throw new BetterPrefsException ("IncrementFloat - float " + key + " not found");
		}

		float t = 0;
		if (float.TryParse (instance.Preferences [key].value, out t))
		{
			// A negative step decrements; the sum is stored with float's default ToString
			// formatting.
			instance.Preferences [key].value = (t + step).ToString();

			if (saveToDisk)
				instance.Preferences [key].SaveToDisk ();
			else if (!changedPrefs.Contains (key))
                changedPrefs.Add(key);
        }
        else
			throw new BetterPrefsException ("IncrementFloat - cannot parse " + key + " to float");
	}


	public static void IncrementLong(string key, long step = 1, bool saveToDisk = false)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		if (!instance.Preferences.ContainsKey (key))
		{
			if (HasKey (key))
				instance.Preferences.Add (key, new Pref (key, 0, false));
			else
				throw new BetterPrefsException ("IncrementLong - long " + key + " not found");
		}

		long t = 0;
		if (long.TryParse (instance.Preferences [key].value, out t))
		{
			instance.Preferences [key].value = (t + step).ToString();

			if (saveToDisk)
				instance.Preferences [key].SaveToDisk ();
			else if (!changedPrefs.Contains (key))
				changedPrefs.Add (key);
		}
		else
			throw new BetterPrefsException ("IncrementLong - cannot parse " + key + " to long");
	}


	// Delete Key
	public static bool HasKey(string key)
	{
		// Looks only at PlayerPrefs, not the cache, under the name the current Encrypted setting
		// gives; keys set earlier count because a new entry writes its value at once.
		if (instance == null || key == null)
			return false;

		if (instance.Encrypted)
			return PlayerPrefs.HasKey (Encrypt (key));

		return PlayerPrefs.HasKey (key);
	}


	public static void DeleteKey(string key)
	{
		if (instance == null || instance.Preferences == null || key == null)
			return;
		
		// Removing the entry also makes ForceSave skip the key if it is still queued.
		if (instance.Preferences.ContainsKey (key)) 
		{
			instance.Preferences.Remove (key);
		}

		if (instance.Encrypted)
		{
			string ekey = Encrypt (key);
			if (PlayerPrefs.HasKey (ekey))
				PlayerPrefs.DeleteKey (ekey);
		}
		else 
		{
			if (PlayerPrefs.HasKey (key))
				PlayerPrefs.DeleteKey (key);
		}
	}


	#endregion


	#region Auto Save

	void OnApplicationPause(bool paused)
	{
		// A pause saves every cached entry the same way quitting does.
		if (paused)
			OnApplicationQuit ();
	}
	void OnApplicationQuit()
	{
		// Writes all cached entries, changed or not, and leaves the queue of changed keys as it
		// is.
		foreach (KeyValuePair<string, Pref> dict in Preferences)
			dict.Value.SaveToDisk ();
	}
	#endregion


	#region Encryption

	/// <summary>
	/// Base64 key and IV shared by Encrypt and Decrypt; with a 256-bit block, the IV must decode to
	/// exactly 32 bytes and the key to a legal Rijndael key size, or setting them throws.
	/// </summary>
	readonly static string _a = "BASE64_ENCRYPTION_KEY_PLACEHOLDER";
	readonly static string _b = "BASE64_ENCRYPTION_IV_PLACEHOLDER";


	/// <summary>
	/// Turns text into the Base64 of its Rijndael-CBC ciphertext; before Base64 the length is a
	/// multiple of 32 bytes, e.g. empty or 5-byte input gives one 32-byte block.
	/// </summary>
	public static string Encrypt(string input)
	{
		var keyBytes = Convert.FromBase64String (_a);
		var ivBytes = Convert.FromBase64String (_b);

		var rmCrypto = new RijndaelManaged();
		// 256-bit blocks make this Rijndael rather than AES, which fixes the block at 128 bits.
		rmCrypto.BlockSize = 256;
		rmCrypto.KeySize = 256;
		rmCrypto.Mode = CipherMode.CBC;
		// Padding with fixed bytes, so a key always encrypts to the same string; Decrypt's ISO10126
		// reads only the padding's length, so it reads these and the values stored before.
		rmCrypto.Padding = PaddingMode.PKCS7;
		rmCrypto.Key = keyBytes;
		rmCrypto.IV = ivBytes;
		var encryptor = rmCrypto.CreateEncryptor (rmCrypto.Key, rmCrypto.IV);

		byte[] encrypted;

		using (var msEncrypt = new MemoryStream ())
		{
			using (var csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write)) 
			{
				byte[] bytes = Encoding.UTF8.GetBytes (input);
				csEncrypt.Write (bytes, 0, bytes.Length);
			}

			// The inner using must close first: disposing the CryptoStream writes the final padded
			// block, so reading the array earlier would miss it.
			encrypted = msEncrypt.ToArray ();
		}

		var returnValue = Convert.ToBase64String (encrypted);

		return returnValue;
	}


	/// <summary>
	/// Reverses Encrypt; input that is not Base64 throws FormatException, and ciphertext from
	/// another key or IV may throw or give wrong text.
	/// </summary>
	public static string Decrypt(string input)
	{
		var keyBytes = Convert.FromBase64String (_a);
		var ivBytes = Convert.FromBase64String (_b);

		var rmCrypto = new RijndaelManaged ();
		rmCrypto.BlockSize = 256;
		rmCrypto.KeySize = 256;
		rmCrypto.Mode = CipherMode.CBC;
		rmCrypto.Padding = PaddingMode.ISO10126;
		rmCrypto.Key = keyBytes;
		rmCrypto.IV = ivBytes;
		var decryptor = rmCrypto.CreateDecryptor ();

		byte[] decrypted;

		using (var msEncrypt = new MemoryStream ()) 
		{
			using (var csEncrypt = new CryptoStream (msEncrypt, decryptor, CryptoStreamMode.Write))
			{
				byte[] bytes = Convert.FromBase64String (input);
				csEncrypt.Write (bytes, 0, bytes.Length);
			}

			// Read after the CryptoStream is disposed, which decrypts the last block and strips
			// its padding.
			decrypted = msEncrypt.ToArray ();
		}

		var returnValue = Encoding.UTF8.GetString (decrypted);

		return returnValue;
	}

	#endregion
}
