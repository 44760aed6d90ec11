/*
 * Detects runtime changes to weapon stats by fingerprinting each weapon at startup and comparing
 * later fingerprints. Each weapon is reduced to eight sums, one per stat array, which are joined
 * as text and hashed with MD5. InitializeAll must run once before CompareAll, which returns false
 * at the first weapon whose fingerprint differs.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// A hash comparer. Used for comparing weapon stats against the hashes taken at startup.
/// </summary>

public class HashComparer
{
	private MD5 md5;
	private Dictionary<WeaponKey, string> originalHashes;

	public HashComparer()
	{
		md5 = MD5.Create ();
		originalHashes = new Dictionary<WeaponKey, string> ();
	}

	private string GetHash(float[] args)
	{
		string retVal = string.Empty;

		foreach (float num in args)
			retVal += num.ToString ();

		var tmpSource = Encoding.ASCII.GetBytes (retVal);
		var tmpHash = md5.ComputeHash (tmpSource);

		return Encoding.ASCII.GetString (tmpHash);
	}

	private float[] FormArrayFromData(Weapon wpn)
	{
		return new float[]
		{
			SumAll (wpn.dropStart),
			SumAll (wpn.dropEnd),
			SumAll (wpn.bulletNumProgress),
			SumAll (wpn.bulletSpeedProgress),
			SumAll (wpn.firerateProgress),
			SumAll (wpn.reloadTimeProgress),
			SumAll (wpn.lifeTimeProgress),
			SumAll (wpn.spreadProgress)
		};
	}

	private float SumAll(float[] args)
	{
		float sum = 0;
		foreach (float num in args)
			sum += num;

		return sum;
	}


	public void InitializeAll(List<Weapon> weapons)
	{
		foreach (Weapon wpn in weapons)
		{
			float[] st = FormArrayFromData (wpn);
			// Dictionary.Add throws on a repeated key, so a second call or two weapons sharing a
			// key fails.
			originalHashes.Add (wpn.weaponKey, GetHash (st));
		}
	}

	public bool CompareAll(List<Weapon> weapons)
	{
		foreach (Weapon wpn in weapons)
		{
			float[] st = FormArrayFromData (wpn);

			// A weapon whose key InitializeAll never registered makes the indexer throw
			// KeyNotFoundException.
			if (!string.Equals (originalHashes [wpn.weaponKey], GetHash (st)))
				return false;
		}

		return true;
	}
}
