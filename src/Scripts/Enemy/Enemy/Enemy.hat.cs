/*
 * Gives the partial Enemy class a private EnemyHat field, not assigned here.
 */
using UnityEngine;

public partial class Enemy
{
    private EnemyHat hatInstance;
}
