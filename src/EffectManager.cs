/*
 * Holds effect prefabs loaded from Resources and spawns particle effects from them at a position,
 * optionally under a parent. AddList registers prefabs in order, and GenerateEffect and its
 * one-shot and loop wrappers use the ID as a position in that list, so ID 3 is the fourth
 * registered prefab. Each prefab's root needs a ParticleSystem.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    // 衝突エフェクトの種類ID（GameManagerの登録順）
    public class CRUSH_EFFECT_TYPE
    {
        public const int BOMS_00 = 3;   // 爆発
        public const int CRUSH_00 = 4;  // 車からの砂塵
    }

    // エフェクトの種類ID
    private List<int> listResourceID = new List<int>();

    // エフェクトのプレハブ
    private List<GameObject> listEffectResource = new List<GameObject>();

    void Start()
    {

    }

    void Update()
    {

    }

    // エフェクトを初期化
    public void Initialize()
    {
        // int に EffectID つまり効果の種類が入る。
        this.listResourceID.Clear();
        // 3Dのエフェクトプレハブが入る
        this.listEffectResource.Clear();
    }

    // エフェクトを登録
    public void AddList(int nEffectID, string strResourcePath)
    {
        // エフェクトの種類を入れる
        this.listResourceID.Add(nEffectID);

        // 生成元のプレハブをストック
        this.listEffectResource.Add((GameObject)Resources.Load(strResourcePath));

    }

    // 一回だけ再生して生成
    public void GenerateEffectOneShot(int nEffectID, Vector3 v3GenPosition)
    {
        GenerateEffect(nEffectID, v3GenPosition, false);
    }

    // ループ
    public void GenerateEffectLoop(int nEffectID, Vector3 v3GenPosition)
    {
        GenerateEffect(nEffectID, v3GenPosition, true);
    }

    // エフェクト生成
    public void GenerateEffect(int nEffectID, Vector3 v3GenPosition, bool bLoopFlag, GameObject gobjParent = null)
    {
        // エフェクト生成
        GameObject gobjEffect = Instantiate(this.listEffectResource[nEffectID], v3GenPosition, Quaternion.identity);
        // パーティクル取得
        ParticleSystem particle = gobjEffect.GetComponent<ParticleSystem>();

        // 親があれば親を参照して。
        if (gobjParent != null)
        {
            // Setting transform.parent keeps the world position just given, so the effect appears
            // at v3GenPosition and then moves with the parent.
            gobjEffect.transform.parent = gobjParent.transform;
        }

        // ループ設定
        particle.loop = bLoopFlag;

        // ループ設定されていなければ、エフェクトの時間が終わったら削除
        if (!bLoopFlag)
        {
            // One-shot effects are destroyed particle.main.duration seconds after creation, while
            // looping ones are never destroyed here.
            Destroy(gobjEffect, particle.main.duration);
        }
    }
}
