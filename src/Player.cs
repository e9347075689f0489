/*
 * Looks up the player's sibling components once in Awake so other code can read them through these
 * fields. If HasControl says this client controls the object, it also becomes the static local
 * player. Three delegate fields carry the shot and projectile callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// A player and its parts. The player this client controls is the local player.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player localPlayer;

    public Inventory m_inventory;

    public PlayerStats stats;

    public HasControl m_hasControl;

    public PlayerDeath m_playerDeath;

    public WeaponHandler m_weaponHandler;

    public Player2dSFX m_player2dSFX;

    public InputHandler input;

    public Sitting m_sitting;

    public Action<GameObject> ShootAction;

    public Action<ProjectileHit, GameObject> SpawnProjectileFromGunAction;

    public Action<ProjectileHit[], ShootDirectionWrapper, int> networkShootAction;

    private void Awake()
    {
        m_inventory = GetComponent<Inventory>();
        stats = GetComponent<PlayerStats>();
        m_hasControl = GetComponent<HasControl>();
        m_playerDeath = GetComponent<PlayerDeath>();
        m_weaponHandler = GetComponent<WeaponHandler>();
        m_player2dSFX = GetComponent<Player2dSFX>();
        input = GetComponent<InputHandler>();
        m_sitting = GetComponent<Sitting>();

        // hasControl must be set before Awake runs. A later controlling player replaces
        // localPlayer, and a non-controlling one leaves it unchanged.
        if (m_hasControl.hasControl)
        {
            localPlayer = this;
        }
    }
}
