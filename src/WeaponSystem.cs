/*
 * Asset holding the weapon list that Initializer passes to HashComparer at startup.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "WeaponSystem", menuName = "_Crime.io/WeaponSystem", order = 2)]
public class WeaponSystem : ScriptableObject
{
	public List<Weapon> weapons;
}
