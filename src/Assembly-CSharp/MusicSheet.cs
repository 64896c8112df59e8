/*
 * Holds one chart: its mode, level, key count, maker and notes. Charts are read from and written
 * to a text file holding the chart's JSON, AES-encrypted and then Base64-encoded. IsChange marks
 * unsaved edits: any assignment to notes sets it, and NewSheet, Save and OnEndLoad clear it.
 */
using System;
using System.IO;
using UnityEngine;

public class MusicSheet
{
    public MODE mode;
    public int level;
    public KEY key;
    public string fileName;

    public string Maker { get; set; }
    public NoteData[] notes
    {
        get { return noteDatas; }
        // Every assignment marks the sheet changed, including the one inside SetData. That is why
        // loading leaves IsChange set until OnEndLoad.
        set { noteDatas = value; IsChange = true; }
    }
    public bool IsChange { get; private set; }

    private NoteData[] noteDatas;

    public MusicSheet()
    {
        NewSheet();
    }

    public MusicSheet(SheetData data)
    {
        SetData(data);
    }

    public void NewSheet()
    {
        // A new sheet defaults to Easy, level 1, four keys, no maker and no notes.
        SetData(new SheetData { mode = MODE.Easy, level = 1, key = KEY.Key4, maker = string.Empty, notes = new NoteData[0] });
        fileName = string.Empty;
        IsChange = false;
    }

    public void ChangeFileName(string name)
    {
        fileName = name;
    }

    public void Save(string folder)
    {
        SheetData data = new SheetData { mode = mode, level = level, key = key, maker = Maker, notes = notes };
        // Writes to Music/folder/fileName.txt under the persistent data path, overwriting any
        // existing file.
        File.WriteAllText(Paths.GetMusicFilePath(folder, fileName, "txt"), CryptManager.Encrypt(JsonUtility.ToJson(data)));
        IsChange = false;
    }

    public bool Load(string folder, string fileName)
    {
        string path = Paths.GetMusicFilePath(folder, fileName, "txt");
        // A missing file returns false and leaves the sheet as it was.
        if (!File.Exists(path)) return false;

        // Trim drops surrounding whitespace before Base64 decoding. Malformed text throws instead
        // of returning false.
        SetData(JsonUtility.FromJson<SheetData>(CryptManager.Decrypt(File.ReadAllText(path).Trim())));
        // The name is stored only after a successful load.
        this.fileName = fileName;
        return true;
    }

    // 노트 생성이 끝나면 변경 없음으로
    public void OnEndLoad()
    {
        IsChange = false;
    }

    private void SetData(SheetData data)
    {
        mode = data.mode;
        level = data.level;
        key = data.key;
        Maker = data.maker;
        notes = data.notes;
    }

    /// <summary>
    /// Marked Serializable so JsonUtility can write and read its public fields.
    /// </summary>
    [Serializable]
    public class SheetData
    {
        public MODE mode;
        public int level;
        public KEY key;
        public string maker;
        public NoteData[] notes;
    }
}
