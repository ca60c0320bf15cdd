/*
 * Passes a key query straight through to Input.GetKey, returning its answer unchanged.
 */
using UnityEngine;

namespace WindowsInput
{
    //キー入力の取得
    public class WinInput
    {
        //キーが押されている間trueを返す
        public static bool GetKey(KeyCode key)
        {
            return Input.GetKey(key);
        }
    }
}
