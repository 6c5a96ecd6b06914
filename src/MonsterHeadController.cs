/*
 * Holds the head's eye-anchor config: SetEyePositions parents it under eyeContainer with an
 * identity local transform, and eyesPositions exposes its anchors only after that call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterHeadController : MonoBehaviour {

	EyePositionConfig eyePositionConfig;

	public List<Transform> eyesPositions { get { return eyePositionConfig.eyePositions; } }

	public Transform eyeContainer;

	public void SetEyePositions(EyePositionConfig _eyePositionConfig){
		eyePositionConfig = _eyePositionConfig;
		eyePositionConfig.Config();
		eyePositionConfig.transform.parent = eyeContainer;
		eyePositionConfig.transform.localScale = Vector3.one;
		eyePositionConfig.transform.localPosition = Vector3.zero;
		eyePositionConfig.transform.localRotation = Quaternion.identity;
	}
}
