/*
 * Checks typed keys against a key list kept in the streaming assets folder. On Awake, a text file
 * of dash-separated keys is converted once into a binary-serialized SteamKeyRGD holding only each
 * key's first and third groups. The text file is then deleted and the binary file loaded. CheckKey
 * accepts only 17-character input made of three 5-character groups. It reports Valid when a stored
 * entry contains both the first and third group, ignoring case.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SteamKeyRGD : SerializableBehaviour
{
    public System.Collections.Generic.List<string> allKeys = new System.Collections.Generic.List<string>();
    public SteamKeyRGD()
    {
    }

    public SteamKeyRGD(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
        SerializationEntry entry;
        SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();
        // Only the "Keys" entry is read back here, and other names are ignored.
        while (infoEnumerator.MoveNext())
        {
            entry = infoEnumerator.Current;
            switch (entry.Name)
            {
                case "Keys":
                    allKeys = (System.Collections.Generic.List<string>)entry.Value;
                    break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Keys", allKeys);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        allKeys = null;

    }
}

public class SteamKeyValidity : MonoBehaviour
{

    private SteamKeyRGD data;
    private string path;
    private void Awake()
    {
        path = Application.streamingAssetsPath + "/Data";
        LoadKeys();
    }

    public SteamKeyResult CheckKey(string inputKey)
    {
        // With nothing loaded, it tries loading again but still reports NoKeysAvailable for this
        // call.
        if (data == null || data.allKeys == null || data.allKeys.Count == 0)
        {
            LoadKeys();
            return SteamKeyResult.NoKeysAvailable;
        }

        if (inputKey.Length != 17)
        {
            return SteamKeyResult.WrongFormat;
        }

        //Check if input key has correct format (5 chars separated by 2 dashses = 17 chars)
        var keySplit = inputKey.Split('-');
        // For example, "ABCDE-FGHIJ-KLMNO" passes, while "ABCDEF-GHIJ-KLMNO" is also 17 long but
        // fails here.
        if (!LooksLikeSteamKey(keySplit))
        {
            return SteamKeyResult.WrongFormat;
        }

		foreach (string key in data.allKeys)
		{
			// Only the first and third groups are compared, matching the "first_third" entries
			// CreateKeyRGD stores. The middle group is never checked.
			if (key.Contains(keySplit[0], StringComparison.OrdinalIgnoreCase) &&
				key.Contains(keySplit[2], StringComparison.OrdinalIgnoreCase))
			{
				return SteamKeyResult.Valid;
			}
		}

		return SteamKeyResult.NoMatch;
    }

    private bool LooksLikeSteamKey(string[] keySplit)
    {
        if (keySplit.Length != 3)
        {
            return false;
        }

        for (int i = 0; i < keySplit.Length; i++)
        {
            if (keySplit[i].Length != 5)
            {
                return false;
            }
        }

        return true;
    }

    private void CreateKeyRGD()
    {
        data = new SteamKeyRGD();

        StreamReader reader = new StreamReader(path + ".txt");
        string line = string.Empty;

		while (!reader.EndOfStream)
		{
			line = reader.ReadLine();

			string[] split = line.Split(new string[] { "-" }, StringSplitOptions.None);

			// Lines of any other shape, blank ones included, are skipped.
			if (LooksLikeSteamKey(split))
			{
				// Only add the first and the third split to the key with a separator inbetween for distinguishing, to reduce file size
				data.allKeys.Add(split[0] + "_" + split[2]);
			}
		}

		reader.Close();

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites any existing .rgd file.
        FileStream file = File.Create(path + ".rgd");
        bf.Serialize(file, data);
        file.Close();
    }

    private void LoadKeyRGD()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(path + ".rgd", FileMode.Open);
        try
        {
            // Data is assigned only when deserializing succeeds. On failure it keeps its earlier
            // value, which is null on a first load.
            data = (SteamKeyRGD)bf.Deserialize(file);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            file.Close();
        }
        file.Close();
    }

    private void LoadKeys()
    {
        bool txtFileFound = File.Exists(path + ".txt");
        bool rgdFileFound = File.Exists(path + ".rgd");

        // Conversion happens only when there is a .txt and no .rgd yet. If both exist, the
        // existing .rgd is loaded and the .txt is left alone.
        if (txtFileFound && rgdFileFound == false)
        {
            // Convert the txt to .rgd
            CreateKeyRGD();
            // delete the datafile that contained the steam keys
            File.Delete(path + ".txt");
            // Mark the rgd file as found so that it will be loaded automatically
            rgdFileFound = File.Exists(path + ".rgd");
        }

        if (rgdFileFound)
        {
            LoadKeyRGD();
        }
    }
}
