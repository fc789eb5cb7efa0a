/*
 * Drives a face Animator: Start fetches the Animator on this object, replacing any
 * inspector-assigned one, and setHP passes the HP value into its float parameter so Animator
 * transitions can choose the face.
 */
using UnityEngine;

public class FaceManager : MonoBehaviour
{
    private enum FaceState
    {
        NORMAL,
        DAMAGE_1,
        DAMAGE_2,
        DEAD,
        GET_ITEM,
    }
    public Animator anim;
    int STATE_HASH_NORMAL = Animator.StringToHash("Base Layer.Normal");
    int STATE_HASH_DAMAGE_1 = Animator.StringToHash("Base Layer.Damage1");
    int STATE_HASH_DAMAGE_2 = Animator.StringToHash("Base Layer.Damage2");
    int STATE_HASH_DEAD = Animator.StringToHash("Base Layer.Dead");
    int STATE_HASH_GET_ITEM = Animator.StringToHash("Base Layer.GetItem");
    

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>(); //キャラクターのAnimatorコンポーネントを取得する
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void getItem()
    {
    }

    /// <summary>
    /// Needs Start to have run first, since anim is assigned there.
    /// </summary>
    public void setHP(float hp)
    {
        anim.SetFloat("HP", hp);
    }
}
