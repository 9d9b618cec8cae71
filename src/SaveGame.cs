/*
 * Lazily created single store for PlayerState built on ISaveGame: Get loads or creates the state,
 * Set saves a given one, and Deserialize turns the decrypted JSON back into a PlayerState.
 */
using JsonFx.Json;
using UnityEngine;

public class SaveGame : ISaveGame
{
    protected override void Deserialize()
    {
        // A malformed save is logged and replaced by a default PlayerState; other exception types
        // still propagate.
        try
        {
            saveObject = JsonReader.Deserialize< PlayerState>( decrypted);
        }
        catch( JsonDeserializationException ex)
        {
            Debug.LogError("JsonException " + ex.Message);
            saveObject = new PlayerState();
        }
    }

    static private SaveGame instance;

    public SaveGame()
    {
        password = "SAVEGAME_PASSWORD_PLACEHOLDER";
        encrypt = true;
    }

    public static SaveGame Instance()
    {
        if( instance == null)
        {
            instance = new SaveGame();
        }
        return instance;
    }

    public PlayerState Get()
    {
        // Falls back to a fresh, immediately saved state when loading fails.
        if( !Load())
        {
            InitializeNewGame();
        }
        return (PlayerState)saveObject;
    }

    public void InitializeNewGame()
    {
        saveObject = new PlayerState();
        Save();
    }

    public bool Set( PlayerState data)
    {
        saveObject = data;
        return Save();
    }
}
