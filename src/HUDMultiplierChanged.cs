/*
 * Pops up the new multiplier whenever PointManager reports an increase. The label scales and fades
 * in, then its scale drifts for stayTime, then it fades, scales out and eases toward the target
 * object. Once there, it hides and returns to its start position. Decreases only update the
 * remembered multiplier, and a new increase restarts the sequence from the start position.
 */
using UnityEngine;
using System.Collections;

public class HUDMultiplierChanged : MonoBehaviour
{
    public event System.Action onMultiplierMoveEnded;

    public TextMesh multiplierMesh;
    public GameObject target;

    public float movementTime = 0.25f;
    public float stayTime = 0.25f;

    public Easing.Type movementEasing;
    public Easing.Type driftEasing;

    private ColorTransition colorTransition;
    private ScaleInOut scaleInOut;
    private Vector3 startPosition;

    private int currentMultiplier = 1;

    private void Awake()
    {
        // Subscribed in Awake before deactivating, so the static event can still reach this
        // component and reactivate it.
        PointManager.onMultiplierChanged += ShowNewMultiplier;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        PointManager.onMultiplierChanged -= ShowNewMultiplier;
    }

    private void Init()
    {
        // Lazy setup on the first notification; startPosition is taken from the position at that
        // moment and reused for every later show.
        if (colorTransition == null || scaleInOut == null)
        {
            startPosition = transform.position;
            colorTransition = multiplierMesh.GetComponent<ColorTransition>();
            scaleInOut = GetComponent<ScaleInOut>();
            scaleInOut.onScaledIn += OnScaledIn;
            onMultiplierMoveEnded += OnMoveEnded;
        }
    }

    private void ShowNewMultiplier(int multiplier, int ignore)
    {
        Init();
        if (currentMultiplier >= multiplier)
        {
            currentMultiplier = multiplier; // catch lost multipliers

            return;
        }

        currentMultiplier = multiplier;
        // Cancels any drift or move still running from an earlier increase.
        StopAllCoroutines();
        transform.position = startPosition;
        multiplierMesh.text = "x" + multiplier;
        gameObject.SetActive(true);
        scaleInOut.StartScaleIn();
        colorTransition.TransitFromAToB();
    }

    private void OnScaledIn()
    {
        StartCoroutine(WaitDrift());
    }

    private void OnMoveEnded()
    {
        gameObject.SetActive(false);
        transform.position = startPosition;
    }

    private IEnumerator WaitDrift()
    {
        Vector3 currentScale = transform.localScale;
        // A tenth of the current scale is passed as the tween's change, the same start-plus-change
        // form MoveToTarget uses.
        Vector3 drift = currentScale * 0.1f;
        float time = 0;
        Easing easing = Easing.Get();
        while (time <= stayTime)
        {
            yield return null;
            transform.localScale = easing.VectorTween(driftEasing, time, currentScale, drift, stayTime);
            time += Time.deltaTime;
        }
        colorTransition.TransitFromBToA();
        scaleInOut.StartScaleOut();
        StartCoroutine(MoveToTarget());
    }

    private IEnumerator MoveToTarget()
    {
        float time = 0;
        Easing easing = Easing.Get();
        Vector3 currentPosition = transform.position;
        Vector3 changeVector = target.transform.position - currentPosition;
        while (time <= movementTime)
        {
            yield return null;
            time += Time.deltaTime;
            transform.position = easing.VectorTween(movementEasing, time, currentPosition, changeVector, movementTime);
        }

        // Snaps exactly onto the target, since the loop stops on the first frame past
        // movementTime.
        transform.position = target.transform.position;
        if (onMultiplierMoveEnded != null)
        {
            onMultiplierMoveEnded();
        }
    }
}
