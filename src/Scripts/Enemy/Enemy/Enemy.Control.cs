/*
 * Gives the partial Enemy class an AnimationClip field, which starts null.
 */
using UnityEngine;

public partial class Enemy 
{
    AnimationClip currentAnimation = null;
}
