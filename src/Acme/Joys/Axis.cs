/*
 * Holds a raw axis input and reports it reshaped by a curve applied to its magnitude, with the
 * original sign restored.
 */
using System;
using UnityEngine;

namespace Acme.Joys
{
	[Serializable]
	public class Axis 
	{
		[SerializeField]
		private float _value;
		[SerializeField]
		private AnimationCurve _sensitivity = AnimationCurve.Linear (0, 0, 1, 1);

		public float Value { get { return _sensitivity.Evaluate ( Mathf.Abs (_value) ) * Mathf.Sign ( _value ); } }
		public void Set( float value ) { _value = value; }
	}
}
