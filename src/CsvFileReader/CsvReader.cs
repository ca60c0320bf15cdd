/*
 * Loads a TextAsset from Resources, turns CRLF into LF, and splits it into lines, skipping empty
 * ones. Each line is then split on commas and returned as one string array per row, with no
 * unquoting or trimming.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CsvFileReader
{
    //CSVファイル読み込み
    public class CsvReader
    {
        //Resourcesのcsvを読み込み、行ごとにカンマで分割して返す
        public static List<string[]> ReadFile(string filepath)
        {
            TextAsset csvFile = Resources.Load(filepath) as TextAsset;
            List<string[]> csvDatas = new List<string[]>();
            string[] lines = csvFile.text.Replace("\r\n", "\n").Split('\n');
            foreach (string line in lines)
            {
                //空行は無視
                if (line == string.Empty)
                {
                    continue;
                }
                csvDatas.Add(line.Split(','));
            }
            return csvDatas;
        }
    }
}
