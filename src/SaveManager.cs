/*
 * Keeps a ten-slot list of times in two separate stores. The file store packs ten times and their
 * date strings into SaveData, serializes it to JSON with JsonUtility, encrypts it with AES keyed
 * from a password and salt, and writes it to the path taken from GameManager in Start.
 * SaveFileInitialize must run before SetTime, GetRankingList or GetDayList, because those read the
 * cached saveData. The other store, used by SaveTime, LoadKeyData and ResetData, keeps only the
 * times in PlayerPrefs. Both insert a new time by the same rule: times stay sorted ascending, and
 * whatever is pushed past tenth place is dropped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// セーブ保存データ
    /// </summary>
    private class SaveData
    {
        /// <summary>
        /// Slot 01 holds the smallest time and slot 10 the largest. SetTime keeps that order by
        /// inserting, and each fRankTime_NN pairs with the strRankDay_NN of the same number.
        /// </summary>
        public float fRankTime_01;
        public float fRankTime_02;
        public float fRankTime_03;
        public float fRankTime_04;
        public float fRankTime_05;
        public float fRankTime_06;
        public float fRankTime_07;
        public float fRankTime_08;
        public float fRankTime_09;
        public float fRankTime_10;
        /// <summary>
        /// Each holds DAY_NOT_FOUND for an empty slot, or the text GetDayString produced when that
        /// slot's time was inserted.
        /// </summary>
        public string strRankDay_01;
        public string strRankDay_02;
        public string strRankDay_03;
        public string strRankDay_04;
        public string strRankDay_05;
        public string strRankDay_06;
        public string strRankDay_07;
        public string strRankDay_08;
        public string strRankDay_09;
        public string strRankDay_10;
    }
    /// <summary>
    /// Placeholder time for an empty slot, and also the PlayerPrefs fallback in LoadKeyData. Any
    /// new time strictly below it earns a place in a slot that still holds it.
    /// </summary>
    private const float TIME_NOT_FOUND = 5940.0f;
    private const string DAY_NOT_FOUND = "-";

    /// <summary>
    /// Null until SaveFileInitialize loads the file. Each save replaces it with a fresh object read
    /// back from disk rather than editing it in place.
    /// </summary>
    private SaveData saveData;

    /// <summary>
    /// PlayerPrefs keys for the SaveTime store only; the encrypted file does not use them.
    /// </summary>
    private const string KEY_RANKING_TIME_01 = "Time01";
    private const string KEY_RANKING_TIME_02 = "Time02";
    private const string KEY_RANKING_TIME_03 = "Time03";
    private const string KEY_RANKING_TIME_04 = "Time04";
    private const string KEY_RANKING_TIME_05 = "Time05";
    private const string KEY_RANKING_TIME_06 = "Time06";
    private const string KEY_RANKING_TIME_07 = "Time07";
    private const string KEY_RANKING_TIME_08 = "Time08";
    private const string KEY_RANKING_TIME_09 = "Time09";
    private const string KEY_RANKING_TIME_10 = "Time10";

    string strSavePath = "TimeData.sav";
    /// <summary>
    /// Password and salt feed the key derivation in both Encryptor and Decryptor, so changing
    /// either makes previously written files fail to decrypt.
    /// </summary>
    string strPassword = "EncryptPass";
    string strSalt    = "EncryptSalt";

    // Use this for initialization
    void Start()
    {
        // Replaces the default file name, so a SaveFileInitialize call made before Start runs
        // would read and write the default name instead.
        strSavePath = GameObject.Find("GameManager").GetComponent<GameManager>().pathSave;
    }

    // セーブデータの新規作成読み込み
    /// <summary>
    /// 存在していたら読み込む、なかったら新規作成して読み込む
    /// </summary>
    /// <returns>読み込みの成功or失敗</returns>
    public bool SaveFileInitialize()
    {
        // When there is no file yet, ten placeholder slots are written first, so the load below
        // always has a file to read.
        if (!File.Exists(strSavePath))
        {
            // 新規作成
            SaveData data = new SaveData();
            data.fRankTime_01 = TIME_NOT_FOUND;
            data.fRankTime_02 = TIME_NOT_FOUND;
            data.fRankTime_03 = TIME_NOT_FOUND;
            data.fRankTime_04 = TIME_NOT_FOUND;
            data.fRankTime_05 = TIME_NOT_FOUND;
            data.fRankTime_06 = TIME_NOT_FOUND;
            data.fRankTime_07 = TIME_NOT_FOUND;
            data.fRankTime_08 = TIME_NOT_FOUND;
            data.fRankTime_09 = TIME_NOT_FOUND;
            data.fRankTime_10 = TIME_NOT_FOUND;
            data.strRankDay_01 = DAY_NOT_FOUND;
            data.strRankDay_02 = DAY_NOT_FOUND;
            data.strRankDay_03 = DAY_NOT_FOUND;
            data.strRankDay_04 = DAY_NOT_FOUND;
            data.strRankDay_05 = DAY_NOT_FOUND;
            data.strRankDay_06 = DAY_NOT_FOUND;
            data.strRankDay_07 = DAY_NOT_FOUND;
            data.strRankDay_08 = DAY_NOT_FOUND;
            data.strRankDay_09 = DAY_NOT_FOUND;
            data.strRankDay_10 = DAY_NOT_FOUND;

            // On a failed write, saveData keeps its previous value, which is null on first use.
            if (!SaveJsonFile(data))
            {
                return false;
            }

            // Reading back what was just written makes saveData come from the same
            // decrypt-and-parse path as an existing file.
            LoadJsonFile();
        }
        else
        {
            // 新規作成しない場合はそのまま読み込み
            LoadJsonFile();
        }
        // Reaching here means the file was written or already existed. Errors from reading or
        // decrypting surface as exceptions, not as false.
        return true;
    }

    /// <summary>
    /// Inserts fNowTime into the file ranking with the current date text if it is smaller than any
    /// stored time, then saves and reloads. Nothing is written when it is not.
    /// </summary>
    public void SetTime (float fNowTime)
    {
        // Copied into lists so that Insert can shift the later entries down by one. saveData is
        // untouched until the reload.
        List<float> listRankT = new List<float>();
        listRankT.Add(saveData.fRankTime_01);
        listRankT.Add(saveData.fRankTime_02);
        listRankT.Add(saveData.fRankTime_03);
        listRankT.Add(saveData.fRankTime_04);
        listRankT.Add(saveData.fRankTime_05);
        listRankT.Add(saveData.fRankTime_06);
        listRankT.Add(saveData.fRankTime_07);
        listRankT.Add(saveData.fRankTime_08);
        listRankT.Add(saveData.fRankTime_09);
        listRankT.Add(saveData.fRankTime_10);
        List<string> listDay = new List<string>();
        listDay.Add(saveData.strRankDay_01);
        listDay.Add(saveData.strRankDay_02);
        listDay.Add(saveData.strRankDay_03);
        listDay.Add(saveData.strRankDay_04);
        listDay.Add(saveData.strRankDay_05);
        listDay.Add(saveData.strRankDay_06);
        listDay.Add(saveData.strRankDay_07);
        listDay.Add(saveData.strRankDay_08);
        listDay.Add(saveData.strRankDay_09);
        listDay.Add(saveData.strRankDay_10);

        int nInsertPosition = -1;
        // Scans from last to first, so the index kept is the first slot whose time is strictly
        // greater. Example: with times 10, 20, 30 and seven placeholders and fNowTime 25, indices
        // 9 down to 2 set it and 20 and 10 do not, leaving 2. A tie does not count, so an equal
        // time goes after the older one. If every slot is at or below fNowTime, the index stays
        // -1.
        for(int i = listRankT.Count -1; i >=0 ; i--)
        {
            if(listRankT[i] > fNowTime)
            {
                nInsertPosition = i;
            }
        }
        // 順位が更新された場合
        if(nInsertPosition != -1)
        {
            // The lists now hold eleven entries and only the first ten are copied below, so the
            // old tenth entry falls off. In the example, 25 lands at index 2 and the placeholder
            // formerly at index 9 is dropped.
            listRankT.Insert(nInsertPosition, fNowTime);
            listDay.Insert(nInsertPosition, GetDayString());
            SaveData data = new SaveData();

            data.fRankTime_01 = listRankT[0];
            data.fRankTime_02 = listRankT[1];
            data.fRankTime_03 = listRankT[2];
            data.fRankTime_04 = listRankT[3];
            data.fRankTime_05 = listRankT[4];
            data.fRankTime_06 = listRankT[5];
            data.fRankTime_07 = listRankT[6];
            data.fRankTime_08 = listRankT[7];
            data.fRankTime_09 = listRankT[8];
            data.fRankTime_10 = listRankT[9];
            data.strRankDay_01 = listDay[0];
            data.strRankDay_02 = listDay[1];
            data.strRankDay_03 = listDay[2];
            data.strRankDay_04 = listDay[3];
            data.strRankDay_05 = listDay[4];
            data.strRankDay_06 = listDay[5];
            data.strRankDay_07 = listDay[6];
            data.strRankDay_08 = listDay[7];
            data.strRankDay_09 = listDay[8];
            data.strRankDay_10 = listDay[9];

            // Reloading after the write makes saveData match the file just written.
            SaveJsonFile(data);
            LoadJsonFile();
        }
    }

    // ファイル保存
    /// <summary>
    /// データをセーブ
    /// </summary>
    /// <param name="sdata">セーブするデータ</param>
    /// <returns>保存の成功or失敗</returns>
    private bool SaveJsonFile(SaveData sdata)
    {
        // The JSON text is encrypted before anything reaches disk, so the file holds only
        // ciphertext.
        string strGetJson = JsonUtility.ToJson(sdata);     // クラスデータをjson形式で返す

        // File.Create truncates an existing file, so the whole ranking is rewritten every time.
        FileStream file = File.Create(strSavePath);
        if (file == null)
        {
            return false;
        }
        byte[] cipher = Encryptor(strGetJson);
        file.Write(cipher, 0, cipher.Length);
        // Close flushes the bytes and releases the file, so the LoadJsonFile call that follows in
        // callers can read it.
        file.Close();

        return true;
    }

    // ファイル読み込み
    /// <summary>
    /// ファイルを読み込みデータを戻す
    /// </summary>
    private void LoadJsonFile()
    {
        // Reads the whole file, decrypts it back to JSON text and replaces saveData with a newly
        // parsed object.
        byte[] src = File.ReadAllBytes(strSavePath);

        saveData = JsonUtility.FromJson<SaveData>(Decryptor(src));
    }

    /// <summary>
    /// ランキング数値を返す
    /// </summary>
    /// <returns></returns>
    public List<float> GetRankingList()
    {
        // Builds a new list on each call, so callers may change it without touching saveData.
        // Index 0 is the smallest time.
        List<float> listRank = new List<float>();
        listRank.Add(saveData.fRankTime_01);
        listRank.Add(saveData.fRankTime_02);
        listRank.Add(saveData.fRankTime_03);
        listRank.Add(saveData.fRankTime_04);
        listRank.Add(saveData.fRankTime_05);
        listRank.Add(saveData.fRankTime_06);
        listRank.Add(saveData.fRankTime_07);
        listRank.Add(saveData.fRankTime_08);
        listRank.Add(saveData.fRankTime_09);
        listRank.Add(saveData.fRankTime_10);
        return listRank;
    }

    /// <summary>
    /// ランキング、登録日付を返す
    /// </summary>
    /// <returns></returns>
    public List<string> GetDayList()
    {
        // Index i here matches index i of GetRankingList.
        List<string> listRank = new List<string>();
        listRank.Add(saveData.strRankDay_01);
        listRank.Add(saveData.strRankDay_02);
        listRank.Add(saveData.strRankDay_03);
        listRank.Add(saveData.strRankDay_04);
        listRank.Add(saveData.strRankDay_05);
        listRank.Add(saveData.strRankDay_06);
        listRank.Add(saveData.strRankDay_07);
        listRank.Add(saveData.strRankDay_08);
        listRank.Add(saveData.strRankDay_09);
        listRank.Add(saveData.strRankDay_10);
        return listRank;
    }

    /// <summary>
    /// 暗号処理（暗号化）
    /// </summary>
    /// <param name="strTarget">暗号化する文字列</param>
    /// <returns></returns>
    private byte[] Encryptor(string strTarget)
    {
        // Rijndael with a 128-bit key and block is AES-128. Mode and padding stay at the class
        // defaults, CBC and PKCS7, and Decryptor relies on the same values.
        System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
        rijndael.KeySize = 128;
        rijndael.BlockSize = 128;

        byte[] salt = System.Text.Encoding.UTF8.GetBytes(strSalt);
        System.Security.Cryptography.Rfc2898DeriveBytes deriveBytes =
            new System.Security.Cryptography.Rfc2898DeriveBytes(strPassword, salt);

        // Key and IV come from one PBKDF2 stream with a fixed password, salt and 1000 iterations.
        // The first 16 bytes become the key and the next 16 the IV, so both are identical on every
        // call and the same JSON always encrypts to the same bytes.
        deriveBytes.IterationCount = 1000;
        rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);
        rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);   // 初期化ベクタ

        System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();
        // ASCII is used on both sides so encryption and decryption stay symmetric. Characters
        // outside ASCII become '?' when encoded.
        byte[] plainContent = System.Text.Encoding.ASCII.GetBytes(strTarget);
        // PKCS7 padding rounds the output up to the next multiple of 16 bytes and always adds at
        // least one byte: 300 bytes of JSON become 304, and 320 become 336.
        byte[] cipherContent = encryptor.TransformFinalBlock(plainContent, 0, plainContent.Length);

        encryptor.Dispose();

        return cipherContent;
    }

    /// <summary>
    /// 暗号処理（復号化）
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    private string Decryptor(byte[] src)
    {
        // Mirrors Encryptor step for step. Sizes, password, salt and iteration count must match it
        // exactly, or the derived key and IV differ.
        System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
        rijndael.KeySize = 128;
        rijndael.BlockSize = 128;

        byte[] salt = System.Text.Encoding.UTF8.GetBytes(strSalt);
        var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(strPassword, salt);

        deriveBytes.IterationCount = 1000;
        rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);
        rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);   // 初期化ベクタ

        System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor();
        // Bytes not produced by Encryptor with these settings normally fail the padding check here
        // and throw.
        byte[] plainContent = decryptor.TransformFinalBlock(src, 0, src.Length);

        decryptor.Dispose();

        string strReturn = System.Text.Encoding.ASCII.GetString(plainContent);
        return strReturn;
    }

    /// <summary>
    /// 現在時刻を文字列で返す
    /// </summary>
    /// <returns></returns>
    private string GetDayString()
    {
        string strReturnDate = DAY_NOT_FOUND;
        System.DateTime dtNow = System.DateTime.Now;   // one instant for every part
        string strYear   = dtNow.Year.ToString();
        string strMonth  = dtNow.Month.ToString();
        string strDay    = dtNow.Day.ToString();
        string strHour   = dtNow.Hour.ToString();
        string strMinute = dtNow.Minute.ToString();
        string strSecond = dtNow.Second.ToString();
        // Fields are not zero-padded, so minute 7 appears as 7 rather than 07 and the text length
        // varies. The order is year/month/day hour:minute:second in local time.
        strReturnDate = strYear + "/" + strMonth +"/" + strDay + " " + strHour + ":" + strMinute + ":" + strSecond;
        return strReturnDate;
    }

    /// <summary>
    /// デバック用
    /// </summary>
    private void DebugDispJson()
    {
        // Logs each slot's time and date from saveData, so SaveFileInitialize must have run first.
        Debug.Log("RANK01:" + saveData.fRankTime_01 + " Day:" + saveData.strRankDay_01);
        Debug.Log("RANK02:" + saveData.fRankTime_02 + " Day:" + saveData.strRankDay_02);
        Debug.Log("RANK03:" + saveData.fRankTime_03 + " Day:" + saveData.strRankDay_03);
        Debug.Log("RANK04:" + saveData.fRankTime_04 + " Day:" + saveData.strRankDay_04);
        Debug.Log("RANK05:" + saveData.fRankTime_05 + " Day:" + saveData.strRankDay_05);
        Debug.Log("RANK06:" + saveData.fRankTime_06 + " Day:" + saveData.strRankDay_06);
        Debug.Log("RANK07:" + saveData.fRankTime_07 + " Day:" + saveData.strRankDay_07);
        Debug.Log("RANK08:" + saveData.fRankTime_08 + " Day:" + saveData.strRankDay_08);
        Debug.Log("RANK09:" + saveData.fRankTime_09 + " Day:" + saveData.strRankDay_09);
        Debug.Log("RANK10:" + saveData.fRankTime_10 + " Day:" + saveData.strRankDay_10);
    }

    /// <summary>
    /// クリアタイムをセーブする
    /// </summary>
    /// <param name="fNowTime"></param>
    public void SaveTime(float fNowTime)
    {
        // Reads the ten stored PlayerPrefs times, with TIME_NOT_FOUND for any missing key, and
        // applies the same insertion rule as SetTime, but without a date.
        List<float> listRank = new List<float>();
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_01));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_02));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_03));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_04));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_05));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_06));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_07));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_08));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_09));
        listRank.Add( LoadKeyData(KEY_RANKING_TIME_10));

        int nInsertPosition = -1;
        // Same last-to-first scan as in SetTime. The result is the first slot whose time is
        // strictly greater than fNowTime, or -1.
        for(int i = listRank.Count -1; i >=0 ; i--)
        {
            if(listRank[i] > fNowTime)
            {
                nInsertPosition = i;
            }
        }

        // 順位が更新された場合
        if(nInsertPosition != -1)
        {
            // The eleventh entry produced by Insert is never written, so the old tenth time is
            // dropped.
            listRank.Insert(nInsertPosition,fNowTime);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_01, listRank[0]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_02, listRank[1]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_03, listRank[2]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_04, listRank[3]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_05, listRank[4]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_06, listRank[5]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_07, listRank[6]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_08, listRank[7]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_09, listRank[8]);
            PlayerPrefs.SetFloat(KEY_RANKING_TIME_10, listRank[9]);
            // Writes the preferences to disk now instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }

        // Runs on every call, whether or not the ranking changed.
        DebugDisp();
    }

    /// <summary>
    /// クリアタイムをロードして返す
    /// </summary>
    /// <returns></returns>
    public float LoadKeyData(string strGetkey)
    {
        // A missing key reads as TIME_NOT_FOUND, so a store that was never written reads as ten
        // empty slots.
        return PlayerPrefs.GetFloat(strGetkey, TIME_NOT_FOUND);
    }

    /// <summary>
    /// クリアタイムをリセットする
    /// </summary>
    private void ResetData()
    {
        // Sets every key back to the placeholder and saves at once, giving the same state that
        // LoadKeyData reports for missing keys.
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_01, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_02, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_03, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_04, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_05, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_06, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_07, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_08, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_09, TIME_NOT_FOUND);
        PlayerPrefs.SetFloat(KEY_RANKING_TIME_10, TIME_NOT_FOUND);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// デバッグ用表示
    /// </summary>
    private void DebugDisp()
    {
        // Reads through LoadKeyData, so missing keys are logged as TIME_NOT_FOUND.
        Debug.Log("RANK01:" + LoadKeyData(KEY_RANKING_TIME_01));
        Debug.Log("RANK02:" + LoadKeyData(KEY_RANKING_TIME_02));
        Debug.Log("RANK03:" + LoadKeyData(KEY_RANKING_TIME_03));
        Debug.Log("RANK04:" + LoadKeyData(KEY_RANKING_TIME_04));
        Debug.Log("RANK05:" + LoadKeyData(KEY_RANKING_TIME_05));
        Debug.Log("RANK06:" + LoadKeyData(KEY_RANKING_TIME_06));
        Debug.Log("RANK07:" + LoadKeyData(KEY_RANKING_TIME_07));
        Debug.Log("RANK08:" + LoadKeyData(KEY_RANKING_TIME_08));
        Debug.Log("RANK09:" + LoadKeyData(KEY_RANKING_TIME_09));
        Debug.Log("RANK10:" + LoadKeyData(KEY_RANKING_TIME_10));
    }
}
