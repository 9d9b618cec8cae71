/*
 * Base class for save files. It serializes saveObject to JSON, optionally encrypts it, and writes
 * it under Application.persistentDataPath, named after the subclass by default. Save reads the
 * encrypted property, whose getter runs Serialize and then Encrypt. Load assigns the file text to
 * encrypted and calls the subclass's Deserialize, which is expected to read decrypted and so
 * trigger Decrypt. Encryption derives a 32-byte key and a 16-byte IV from password and salt using
 * Rfc2898DeriveBytes, encrypts the UTF-16 bytes with Rijndael, and stores the result as Base64.
 */
using System;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


public abstract class ISaveGame {
	
	public string name;

	protected string password;
	protected object saveObject = null;
	public ISaveGame() {
		// GetType gives the runtime type, so the file name is the concrete subclass's name.
		name = this.GetType().Name; // the name of the subclass is filename if not defined explicitly
	}

	protected bool encrypt = true;
	protected byte[] salt = {
		0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
	};

	protected bool acceptUnencryptedLoad = false;

	protected string _encrypted;
	/// <summary>
	/// Each read of the getter serializes and encrypts again, so it always reflects the current
	/// saveObject.
	/// </summary>
	protected string encrypted {
		get {
			Serialize();
			Encrypt();
			return _encrypted;
		}
		set {
			_encrypted = value;
		}
	}
	
	protected string _decrypted;
	/// <summary>
	/// Each read decrypts again from _encrypted.
	/// </summary>
	protected string decrypted {
		get {
			Decrypt();
			return _decrypted;
		}
		set {
			_decrypted = value;
		}
	}
	
	// abstract methods for subclasses
	
	
	protected virtual void Serialize() {
		if(saveObject != null) {
			// With no saveObject, the previous text is kept.
			decrypted = JsonFx.Json.JsonWriter.Serialize(saveObject);
		}
	}
	
	protected abstract void Deserialize();
	
	
	protected void Encrypt() {
		if(!encrypt) {
			_encrypted = _decrypted;
			return;
		}
		
		byte[] clearBytes = Encoding.Unicode.GetBytes(_decrypted);
		// The key and IV come in that order from one derivation stream, so Decrypt must request
		// the same sizes in the same order to get matching values.
		Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
		byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
		_encrypted = System.Convert.ToBase64String(encryptedData);
	}
	protected static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
	{
	    MemoryStream ms = new MemoryStream();
	    Rijndael alg = Rijndael.Create();
	    alg.Key = Key;
	    alg.IV = IV;
	    CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
		cs.Write(clearData, 0, clearData.Length);
		cs.Close();
		byte[] encryptedData = ms.ToArray();
		return encryptedData;
	}
	
	protected void Decrypt() {
		// Text beginning with "{" is taken as plain JSON.
		if(!encrypt && _encrypted.StartsWith("{")) {
			_decrypted = _encrypted;
			return;
		}
		
		if(_encrypted.StartsWith("{") && acceptUnencryptedLoad) {
			_decrypted = _encrypted;
			return;
		}
		
		
		byte[] cipherBytes;
		try {
			cipherBytes = System.Convert.FromBase64String(_encrypted);
		} catch (FormatException e) {
			Debug.LogWarning("Format Exception: "+e.Message);
			// Text that is not valid Base64 is kept as is only when unencrypted loads are
			// accepted; otherwise it becomes an empty object.
			if(acceptUnencryptedLoad) {
				_decrypted = _encrypted;
			} else {
				_decrypted = "{}";
			}
			return;
		}
		
		Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
		byte[] decryptedData;
		try {
			decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
		} catch (CryptographicException e) {
			Debug.LogWarning("Cryptographic Exception: "+e.Message);
			// A wrong password or corrupted data yields an empty JSON object, so Deserialize sees
			// no fields.
			_decrypted = "{}";
			return;
		}
		_decrypted = Encoding.Unicode.GetString(decryptedData);
	}
	protected static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
	{
	    MemoryStream ms = new MemoryStream();
	    Rijndael alg = Rijndael.Create();
	    alg.Key = Key;
	    alg.IV = IV;
	    CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
		cs.Write(cipherData, 0, cipherData.Length);
		cs.Close();
		byte[] decryptedData = ms.ToArray();
		return decryptedData;
	}

	protected virtual string GetSavefileName() {
		return Application.persistentDataPath+"/"+name+".dat";
	}
	
	
	public bool Save() {
		// Returns false without writing when there is nothing to save.
		if(saveObject == null) {
			return false;
		}
		
		string fileName = GetSavefileName();
		try {
			File.WriteAllText(fileName, encrypted);
			Debug.Log("saved savegame to "+fileName);
		} catch (IOException e) {
			Debug.LogError("IO Exception occured while trying to save savegame:\n"+e.Message);
			return false;
		}
		return true;
	}
	
	public bool Load() {
		string fileName = GetSavefileName();
		// A missing file returns false without calling Deserialize.
		if(!File.Exists(fileName)) {
			return false;
		}
		
		try {
			encrypted = File.ReadAllText(fileName);
		} catch (IOException e) {
			Debug.LogError("IO Exception occured while trying to load a savegame:\n"+e.Message);
			return false;
		}
		Deserialize();
		return true;
	}
}
