/*
 * Keeps the entity data of the current world as five in-memory lists of strings and writes them to
 * text files under Application.dataPath. Each Add method appends a string and returns its 1-based
 * position as the uid. Update and Remove use that uid to overwrite or blank the entry, and then
 * rewrite that category's whole file. Player and universe text sit in one folder per save slot
 * under saveDirectory. Entity files go in a subfolder named by World.CurrentWorld.locationName
 * inside the UserStats.Name folder. The entity Load methods return raw file text for callers to
 * parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Handle saving & loading player data to local text files
/// </summary>
public static class LocalSaveLoadUtility {

    /// <summary>
    /// Entry i holds the saved string of the structure whose uid is i + 1. A removed structure
    /// leaves an empty string, so later uids keep their positions.
    /// </summary>
    public static List<string> CurrentStructuresData = new List<string>();
    /// <summary>
    /// Utilities, furniture, vehicles and items follow the same uid-to-index rule as
    /// CurrentStructuresData.
    /// </summary>
    public static List<string> CurrentUtilitiesData = new List<string>();
    public static List<string> CurrentFurnitureData = new List<string>();
    public static List<string> CurrentVehiclesData = new List<string>();
    public static List<string> CurrentItemsData = new List<string>();

    #region SaveDirectory

    /// <summary>
    /// Gets save directory for local player database
    /// </summary>
    public static string saveDirectory
    {
        get
        {
            // Each user name gets its own root, and save slots are its subdirectories, e.g.
            // dataPath/OsirisNewDawnSave/<Username>/<slot>/Player.txt.
            return Application.dataPath + "/OsirisNewDawnSave/" + UserStats.Username;
        }
    }

    /// <summary>
    /// Gets directory for debug files
    /// </summary>
    public static string debugDirectory
    {
        get
        {
            return Application.dataPath + "/OsirisNewDawnDebug";
        }
    }

    #endregion

    /// <summary>
    /// Check if the player has any save files
    /// </summary>
    public static bool HasSaveFiles()
    {
        if (!Directory.Exists(saveDirectory))
            return false;
        // A slot counts once the user root has any subdirectory, whatever it holds;
        // LoadAllLocalPlayers later deletes those without a non-blank Player.txt.
        return Directory.GetDirectories(saveDirectory).Length > 0;
    }

    #region Debug

    /// <summary>
    /// Creates the debug folder on first use and overwrites any earlier file of the same name; the
    /// .txt extension is added here, so callers pass a bare name.
    /// </summary>
    public static void WriteDebugFile(string debugFileName, string debugString)
    {
        if (!Directory.Exists(debugDirectory))
            Directory.CreateDirectory(debugDirectory);

        File.WriteAllText(debugDirectory + "/" + debugFileName + ".txt", debugString);
    }

    #endregion

    /// <summary>
    /// Empties every entity list, so the next Add in any category returns uid 1 again.
    /// </summary>
    public static void ClearLoadedLists()
    {
        CurrentStructuresData.Clear();
        CurrentUtilitiesData.Clear();
        CurrentFurnitureData.Clear();
        CurrentFurnitureData.Clear();
        CurrentVehiclesData.Clear();
        CurrentItemsData.Clear();
    }

    #region Local Player Save & Load

    /// <summary>
    /// Save local player save files
    /// </summary>
    public static void SaveLocalPlayer(string saveFile, string saveString)
    {

        // Creates the user root and the slot folder as needed, so this call can bring a new slot
        // into being; SaveUniverseOptions relies on that folder already existing.
        if (!Directory.Exists(saveDirectory))
            Directory.CreateDirectory(saveDirectory);

        if (!Directory.Exists(saveDirectory + "/" + saveFile))
            Directory.CreateDirectory(saveDirectory + "/" + saveFile);

        File.WriteAllText(saveDirectory + "/" + saveFile + "/Player.txt", saveString);
    }

    /// <summary>
    /// Delete a save file by file name
    /// </summary>
    public static void DeleteSaveFile(string saveFile, bool isPath = false)
    {
        // With isPath true, saveFile is taken as the full directory path, as LoadAllLocalPlayers
        // passes paths from Directory.GetDirectories; otherwise it is a slot name under
        // saveDirectory.
        string path = isPath ? saveFile : saveDirectory + "/" + saveFile;
        if (Directory.Exists(path))
        {
            // The recursive delete removes the folder with every file and subfolder in it. The
            // .meta file beside it is only looked for when the folder existed.
            Directory.Delete(path, true);

            if (File.Exists(path + ".meta"))
                File.Delete(path + ".meta");
        }
    }

    /// <summary>
    /// Returns the player data of all save files from local save directory
    /// Returns false if there are no save files
    /// </summary>
    public static bool LoadAllLocalPlayers(out string[] loadedPlayers)
    {
        // With no user root or no slot folders, the out array is null rather than empty, so
        // callers must check the return value first.
        if (!HasSaveFiles())
        {
            loadedPlayers = null;
            return false;
        }

        string[] playerDirectories = Directory.GetDirectories(saveDirectory);

        // One entry per slot folder, in the order Directory.GetDirectories returns them, including
        // entries that end up blank.
        loadedPlayers = new string[playerDirectories.Length];

        string loadString = string.Empty;

        // Load into an array of strings
        for (int i = 0; i < playerDirectories.Length; i++)
        {
            // Player.txt is read trimmed, so a file holding only whitespace also yields an empty
            // string here.
            if (LoadLocalPlayer(playerDirectories[i], out loadString))
            {
                loadedPlayers[i] = loadString;
            }
            else
            {
                // A slot without Player.txt gets an empty entry, and the check below deletes its
                // folder. The empty entry stays in the array, so the length still equals the
                // folder count read above.
                loadedPlayers[i] = string.Empty;
            }

            // If the loadString is null, delete save directory and don't add it to loaded files
            // This is either a corrupt file or a random directory in the accounts folder
            if (string.IsNullOrEmpty(loadedPlayers[i]))
                DeleteSaveFile(playerDirectories[i], true);
        }

        // Returns true even when every slot was deleted, leaving an array of empty strings.
        return true;
    }

    /// <summary>
    /// Load account data as a string
    /// </summary>
    private static bool LoadLocalPlayer(string savePath, out string loadString)
    {
        // Player file exists, bring it back in as a string
        if (File.Exists(savePath + "/" + "Player.txt"))
        {
            // Leading and trailing whitespace, including a final newline, is removed before
            // returning.
            loadString = File.ReadAllText(savePath + "/" + "Player.txt").Trim();
            return true;
        }
        else
        {
            loadString = null;
        }

        return false;
    }

    /// <summary>
    /// Loads the universe options for this save file
    /// </summary>
    public static bool LoadUniverseOptions(string saveFile, out string loadString)
    {
        // Unlike Player.txt, the universe text comes back untrimmed; a missing file gives null and
        // false.
        if (File.Exists(saveDirectory + "/" + saveFile + "/" + "Universe.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + saveFile + "/" + "Universe.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    /// <summary>
    /// Saves the current universe options to file
    /// </summary>
    public static void SaveUniverseOptions(string saveFile, string saveString)
    {
        // Writes nothing when the slot folder is missing, so SaveLocalPlayer must have created the
        // slot first.
        if (!Directory.Exists(saveDirectory + "/" + saveFile))
            return;

        File.WriteAllText(saveDirectory + "/" + saveFile + "/" + "Universe.txt", saveString);
    }

    #endregion

    #region Structures

    /// <summary>
    /// The uid is the new Count: with 3 entries already, the new one gets uid 4. Slots blanked by
    /// RemoveStructure are never reused, so uids stay fixed until ClearLoadedLists. With save
    /// false, the file stays unchanged until the next save.
    /// </summary>
    public static ulong AddNewStructure(string saveString, bool save = false)
    {
        CurrentStructuresData.Add(saveString);

        if (save)
            SaveStructuresToFile();

        return (ulong)CurrentStructuresData.Count;
    }

    public static void UpdateStructure(ulong uid, string saveString)
    {
        // The cast keeps only the low 32 bits in the default unchecked context; for example, uid
        // 4294967295 becomes -1 and fails the range check below.
        int id = (int)uid;

        // Valid uids run from 1 to Count. Any other value, 0 included, is ignored and nothing is
        // saved.
        if (id <= 0 || id > CurrentStructuresData.Count)
            return;

        CurrentStructuresData[id - 1] = saveString;

        SaveStructuresToFile();
    }

    public static void RemoveStructure(ulong uid)
    {
        int id = (int)uid;

        Debug.Log("Remove Structure " + id);

        if (id <= 0 || id > CurrentStructuresData.Count)
            return;

        // The slot is blanked instead of removed, so later structures keep uids that match their
        // indices; SaveStructuresToFile skips blank slots.
        CurrentStructuresData[id - 1] = string.Empty;

        SaveStructuresToFile();
    }

    public static void SaveStructuresToFile()
    {
        // Nothing is written when the UserStats.Name folder is absent, while the location
        // subfolder is created on demand.
        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name))
            return;

        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName))
            Directory.CreateDirectory(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName);

        string saveString = string.Empty;

        // Each kept entry ends with a newline and blanks are dropped: entries "a", "", "b" give
        // "a\nb\n". So after any removal the file holds fewer lines than the list.
        for (int i = 0; i < CurrentStructuresData.Count; i++)
        {
            if (!string.IsNullOrEmpty(CurrentStructuresData[i]))
                saveString += CurrentStructuresData[i] + "\n";
        }

        Debug.Log(saveString);

        // World.CurrentWorld is read on each call, so the file lands in whichever location is
        // current at save time.
        File.WriteAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Structures.txt", saveString);
    }

    public static bool LoadStructures(out string loadString)
    {
        // Returns the whole file text unparsed, trailing newline included, or null and false when
        // the current location has no Structures.txt.
        if (File.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Structures.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Structures.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    /// <summary>
    /// Reads a named slot and planet rather than the current user and world. It returns only the
    /// part of each non-empty line before the first ':', so a line "A:12,3" yields "A". Returns
    /// null when planet is empty or the file is missing.
    /// </summary>
    public static List<string> GetOwnedStructures(string saveFile, string planet)
    {
        if (!string.IsNullOrEmpty(planet) && File.Exists(saveDirectory + "/" + saveFile + "/" + planet + "/Structures.txt"))
        {
            string loadString = File.ReadAllText(saveDirectory + "/" + saveFile + "/" + planet + "/Structures.txt");

            string[] splitData = loadString.Split('\n');

            List<string> ownedData = new List<string>();

            for (int i = 0; i < splitData.Length; i++)
            {
                if (!string.IsNullOrEmpty(splitData[i]))
                    ownedData.Add(splitData[i].Split(':')[0]);
            }

            return ownedData;
        }
        else
        {
            return null;
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Same uid scheme as AddNewStructure, applied to CurrentUtilitiesData and Utilities.txt.
    /// </summary>
    public static ulong AddNewUtility(string saveString, bool save = false)
    {
        CurrentUtilitiesData.Add(saveString);

        if (save)
            SaveUtilitiesToFile();

        return (ulong)CurrentUtilitiesData.Count;
    }

    public static void UpdateUtility(ulong uid, string saveString)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentUtilitiesData.Count)
            return;

        CurrentUtilitiesData[id - 1] = saveString;

        SaveUtilitiesToFile();
    }

    public static void RemoveUtility(ulong uid)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentUtilitiesData.Count)
            return;

        // Blanked rather than removed, keeping later utility uids aligned with their indices.
        CurrentUtilitiesData[id - 1] = string.Empty;

        SaveUtilitiesToFile();
    }

    public static void SaveUtilitiesToFile()
    {
        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name))
            return;

        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName))
            Directory.CreateDirectory(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName);

        string saveString = string.Empty;

        for (int i = 0; i < CurrentUtilitiesData.Count; i++)
        {
            if (!string.IsNullOrEmpty(CurrentUtilitiesData[i]))
                saveString += CurrentUtilitiesData[i] + "\n";
        }

        // Same format as Structures.txt: one non-blank entry per line, each followed by a newline.
        File.WriteAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Utilities.txt", saveString);
    }

    public static bool LoadUtilities(out string loadString)
    {
        if (File.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Utilities.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Utilities.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    #endregion

    #region Furniture

    /// <summary>
    /// Same uid scheme as AddNewStructure, applied to CurrentFurnitureData and Furniture.txt.
    /// </summary>
    public static ulong AddNewFurniture(string saveString, bool save = false)
    {
        CurrentFurnitureData.Add(saveString);

        if (save)
            SaveFurnitureToFile();

        return (ulong)CurrentFurnitureData.Count;
    }

    public static void UpdateFurniture(ulong uid, string saveString)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentFurnitureData.Count)
            return;

        CurrentFurnitureData[id - 1] = saveString;

        SaveFurnitureToFile();
    }

    public static void RemoveFurniture(ulong uid)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentFurnitureData.Count)
            return;

        // Blanked rather than removed, keeping later furniture uids aligned with their indices.
        CurrentFurnitureData[id - 1] = string.Empty;

        SaveFurnitureToFile();
    }

    public static void SaveFurnitureToFile()
    {
        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name))
            return;

        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName))
            Directory.CreateDirectory(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName);

        string saveString = string.Empty;

        for (int i = 0; i < CurrentFurnitureData.Count; i++)
        {
            if (!string.IsNullOrEmpty(CurrentFurnitureData[i]))
                saveString += CurrentFurnitureData[i] + "\n";
        }

        File.WriteAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Furniture.txt", saveString);
    }

    public static bool LoadFurniture(out string loadString)
    {
        if (File.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Furniture.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Furniture.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    #endregion

    #region Vehicles

    /// <summary>
    /// Same uid scheme as AddNewStructure, applied to CurrentVehiclesData and Vehicles.txt.
    /// </summary>
    public static ulong AddNewVehicle(string saveString, bool save = false)
    {
        CurrentVehiclesData.Add(saveString);

        if (save)
            SaveVehiclesToFile();

        return (ulong)CurrentVehiclesData.Count;
    }

    public static void UpdateVehicle(ulong uid, string saveString)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentVehiclesData.Count)
            return;

        CurrentVehiclesData[id - 1] = saveString;

        SaveVehiclesToFile();
    }

    public static void RemoveVehicle(ulong uid)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentVehiclesData.Count)
            return;

        // Blanked rather than removed, keeping later vehicle uids aligned with their indices.
        CurrentVehiclesData[id - 1] = string.Empty;

        SaveVehiclesToFile();
    }

    public static void SaveVehiclesToFile()
    {
        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name))
            return;

        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName))
            Directory.CreateDirectory(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName);

        string saveString = string.Empty;

        for (int i = 0; i < CurrentVehiclesData.Count; i++)
        {
            if (!string.IsNullOrEmpty(CurrentVehiclesData[i]))
                saveString += CurrentVehiclesData[i] + "\n";
        }

        File.WriteAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Vehicles.txt", saveString);
    }

    public static bool LoadVehicles(out string loadString)
    {
        if (File.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Vehicles.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Vehicles.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    /// <summary>
    /// Same first-field extraction as GetOwnedStructures, applied to Vehicles.txt of the given slot
    /// and planet.
    /// </summary>
    public static List<string> GetOwnedVehicles(string saveFile, string planet)
    {
        if (!string.IsNullOrEmpty(planet) && File.Exists(saveDirectory + "/" + saveFile + "/" + planet + "/Vehicles.txt"))
        {
            string loadString = File.ReadAllText(saveDirectory + "/" + saveFile + "/" + planet + "/Vehicles.txt");

            string[] splitData = loadString.Split('\n');

            List<string> ownedData = new List<string>();

            for (int i = 0; i < splitData.Length; i++)
            {
                if (!string.IsNullOrEmpty(splitData[i]))
                    ownedData.Add(splitData[i].Split(':')[0]);
            }

            return ownedData;
        }
        else
        {
            return null;
        }
    }

    #endregion

    #region Items

    /// <summary>
    /// Unlike the other Add methods, this never writes Items.txt itself; DynamicUpdateItem calls it
    /// and saves afterwards.
    /// </summary>
    public static ulong AddNewItem(string saveString)
    {
        CurrentItemsData.Add(saveString);

        return (ulong)CurrentItemsData.Count;
    }

    /// <summary>
    /// Returns the uid to keep using. A uid of 0 adds a new entry and returns its uid, an in-range
    /// uid overwrites that entry and comes back unchanged, and a uid above Count returns 0 without
    /// saving. With 3 items, uid 0 returns 4, uid 2 returns 2 and uid 7 returns 0.
    /// </summary>
    public static ulong DynamicUpdateItem(ulong uid, string saveString)
    {
        int id = (int)uid;

        // ushort.MinValue is 0, the same value this method treats as a request for a new item.
        if (id > CurrentItemsData.Count)
            return ushort.MinValue;

        // Only reached with id at most Count, so the else branch always indexes inside the list.
        if (id <= 0)
        {
            uid = AddNewItem(saveString);
        }
        else
        {
            CurrentItemsData[id - 1] = saveString;
        }

        SaveItemsToFile();

        return uid;
    }

    public static void RemoveItem(ulong uid)
    {
        int id = (int)uid;

        if (id <= 0 || id > CurrentItemsData.Count)
            return;

        // Blanked rather than removed, keeping later item uids aligned with their indices.
        CurrentItemsData[id - 1] = string.Empty;

        SaveItemsToFile();
    }

    public static void SaveItemsToFile()
    {
        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name))
            return;

        if (!Directory.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName))
            Directory.CreateDirectory(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName);

        string saveString = string.Empty;

        for (int i = 0; i < CurrentItemsData.Count; i++)
        {
            if (!string.IsNullOrEmpty(CurrentItemsData[i]))
                saveString += CurrentItemsData[i] + "\n";
        }

        // Written only when the UserStats.Name folder exists, like the other category files.
        File.WriteAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Items.txt", saveString);
    }

    public static bool LoadItems(out string loadString)
    {
        if (File.Exists(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Items.txt"))
        {
            loadString = File.ReadAllText(saveDirectory + "/" + UserStats.Name + "/" + World.CurrentWorld.locationName + "/Items.txt");
            return true;
        }
        else
        {
            loadString = null;
            return false;
        }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Loads the RandomNames text asset from a Resources folder and picks one line. The integer
    /// Random.Range excludes its upper bound, so any index from 0 to Length - 1 can come out. Trim
    /// drops a '\r' left by Windows line endings. A blank line, such as one after a final newline,
    /// comes back as an empty name.
    /// </summary>
    public static string LoadRandomCharacterName()
    {
        TextAsset bindData = (TextAsset)Resources.Load("RandomNames");
        string[] data = bindData.text.Split('\n');

        return data[Random.Range(0, data.Length)].Trim();
    }

    #endregion

}
