/*
 * Enemy settings asset: type, sprite frames, movement, attack values, animation interval and
 * starting health, read by EnemyAI.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyData", menuName = "GameCore/EnemyData")]
public class EnemyData : ScriptableObject 
{
    public EnemyType enemyType;
    public Sprite sprite1;
    public Sprite sprite2;
    public Sprite sprite3;
    public Sprite sprite4;
    public Sprite spriteAtack;
    public Sprite spriteTakeDamage;
    public float speed = 2f;
    public float attackRange = 1f;  
    public float attackDamage = 2f;
    public float attackCooldown = 1.5f;
    /// <summary>
    /// Seconds between the pause animations of worm and snail enemies.
    /// </summary>
    public float wormTimerInt = 3f;
    /// <summary>
    /// EnemyAI passes this to Health as the maximum health.
    /// </summary>
    public float Health = 10f;
}
