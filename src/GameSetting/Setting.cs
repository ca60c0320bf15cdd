/*
 * Holds the game's fixed settings as constants grouped by topic: project switches and save file
 * names, integer identifiers for scenes, sound effects and voices, and Resources.Load paths for
 * sounds, effects, a CSV file and enemy prefabs. Other classes read them directly; nothing here is
 * computed or changed at runtime.
 */
using UnityEngine;

namespace GameSetting
{
  // プロジェクトに関する設定項目
  public class Project
  {
    /// <summary>
    /// Being const, these switches are fixed at build time and cannot be changed while the game
    /// runs.
    /// </summary>
    public const bool Debug = false;            // デバッグ表示ON/OFF
    public const bool CommandDisp = true;       // コマンド表示ON/OFF

    public const string SaveDataPath = "TimeData.sav";  // タイム保存名
    public const string SaveEncryptPass = "EncryptPass";    // 保存データの暗号鍵
    public const string SaveEncryptSalt = "EncryptSalt";    // 保存データの暗号鍵
  }

  /// <summary>
  /// Scene identifiers run from 0 to 7 with no gaps, and each value is used once.
  /// </summary>
  public class SceneName
  {
    //! シーン名
    public const int START = 0;     // タイトル
    public const int LOADING = 1;   // ロード画面
    public const int INGAME = 2;    // ゲーム
    public const int RESULT = 3;    // リザルト
    public const int MODEL_TEST = 4;    // テスト環境
    public const int PLAYMOVIE = 5; // ＯＰムービー再生
    public const int EDIT = 6;      // エディット
    public const int EDIT_ADD = 7;  // エディット
  }

  /// <summary>
  /// Index constants for sound effects; WRONG_WAY_WALL reuses WALL_HIT's value 2, so both select
  /// the same entry.
  /// </summary>
  public class SeName
  {
    // SeManager.cs
    // m_SEList[]　エンジン回転、ハンドル操作、上記を再生する場合のリスト番号
    // m_RenSEList[]　上記以外の再生リスト
    public const int ENGINE_IDLING = 0;             // エンジン回転
    public const int HANDLE_MOVING = 1;             // ハンドル操作
    public const int WALL_HIT = 2;                  // 壁ヒット音
    public const int ARRIVAL = 3;                   // 到着音
    public const int DIALOG_OPEN = 4;               // ポーズダイアログ表示音
    public const int DIALOG_BUTTON_PUSH = 5;        // ポーズダイアログボタン押下音
    public const int EXPLOSION_A = 6;               // 衝突爆発音
    public const int EXPLOSION_B = 7;               // 遠距離衝突爆発音
    public const int WRONG_WAY_WALL = 2;            // 逆走防止壁音（壁ヒット音）
  }

  // Resources.Loadで指定するSEリソースのパスを定義
  public class SeResourceName
  {
    // 追加したらGameManagerでLoad

    // SE
    public const string RESOURCE_ENGINE_IDLING = "Sound/SE/dump-truck-idling1";             // エンジン回転
    /// <summary>
    /// Paths are relative to a Resources folder and omit the file extension, as Resources.Load
    /// expects.
    /// </summary>
    public const string RESOURCE_HANDLE_MOVING = "Sound/SE/car-brake1";                     // ハンドル操作
    public const string RESOURCE_WALL_HIT = "Sound/SE/kick";                                // 壁ヒット音
    public const string RESOURCE_ARRIVAL = "Sound/SE/arrival02";                            // 到着音
    public const string RESOURCE_DIALOG_OPEN = "Sound/SE/dialog_open";                      // ポーズダイアログ表示音
    public const string RESOURCE_DIALOG_BUTTON_PUSH = "Sound/SE/button_push";               // ポーズダイアログボタン押下音
    public const string RESOURCE_EXPLOSION_A = "Sound/SE/NearExplosionA";                   // 衝突爆発音
    public const string RESOURCE_EXPLOSION_B = "Sound/SE/NearExplosionB";                   // 遠距離衝突爆発音

  }

  // ボイスリソースとResources.Loadで指定する名前とのインデックス名を定義
  public class VoiceName
  {
    public const int VOICE_TEST00 = 0 ;
    public const int VOICE_TEST01 = 1 ;
  }

  // ボイスリソースとResources.Loadで指定する名前とのインデックス名を定義
  public class VoiceResourceName
  {
    // ボイスリソースに登録順でインデックスをつけていく
    public const string RESOURCE_VOICE_00 = "Sound/VOICE/S002_SYS_0001";
    /// <summary>
    /// Indices 00 and 02 to 05 share one path, so they resolve to the same clip; only 01 differs.
    /// </summary>
    public const string RESOURCE_VOICE_01 = "Sound/VOICE/S002_SYS_0002";
    public const string RESOURCE_VOICE_02 = "Sound/VOICE/S002_SYS_0001";
    public const string RESOURCE_VOICE_03 = "Sound/VOICE/S002_SYS_0001";
    public const string RESOURCE_VOICE_04 = "Sound/VOICE/S002_SYS_0001";
    public const string RESOURCE_VOICE_05 = "Sound/VOICE/S002_SYS_0001";
  }

  // BGMResourcesの読み込みパス
  public class BgmResourceName
  {
    //追加したらGameManagerでLoad

    public const string RESOURCE_BGM_00 = "Sound/BGM/OpCryingTrue";     // 追加
    public const string RESOURCE_BGM_01 = "Sound/BGM/bgm00";              // ゲーム
  }

  /// <summary>
  /// Effect paths are Resources-relative, in the same form as the sound paths.
  /// </summary>
  public class EffectResourceName
  {
    // タイヤ煙 
    public const string RESOURCE_EFFECT_TIRESMOKE = "Effect/BrakeSmoke";

    // 衝突時火花
    public const string RESOURCE_EFFECT_WALLHIT = "Effect/WallHit";

    // 火花
    public const string RESOURCE_EFFECT_WALLSPARK = "Effect/WallSpark";

    // 自車衝突時爆発
    public const string RESOURCE_EFFECT_CRUSHEXPLOSION = "Effect/ETF_Explosion";

    // 自車衝突時煙
    public const string RESOURCE_EFFECT_CRUSHSMOKE = "Effect/CrushSmoke";
  }



  /// <summary>
  /// Resources-relative path of the CSV data.
  /// </summary>
  public class CsvResourceName
  {
    public const string RESOURCE_CSV_LYRIC_00 = "Csv/OpCrying";
  }


  // 敵オブジェクトの読み込みパス追加
  public class EnemyResourceName
  {
      public const string RESOURCE_ENEMY_CAR_00 = "Prefab/EnemyCar";
      public const string RESOURCE_ENEMY_CAR_01 = "Prefab/EnemyCar_NoCollision";
  }

}
