/*
 * Common MonoBehaviour base that SbManagerProvider requires for every manager it creates.
 */
using UnityEngine;

public class SbAbstractManager : MonoBehaviour {
}
