using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controls the movement of the Cursor, represents fast 90° turns that need extra attention from a player
/// A movelet consists of a startpoint, a startpoint visualizer, mover-dummyobject, linerenderers to visualize
/// the linesegments and sfxs for the various state transitions.
///
/// A Movelet receives its parameters and positions to automatically generate and update the linerenderers.
/// 
/// A second class is responsible for determining THAT and WHERE a movelets will be activated. This class only receives
/// a rectangular AllowedSpace and the amount of cursor iterations per repition between the positions no matter if is even or not.
/// This Class responds to touch events and communcates further sources of information from touch events.
/// 
/// A movelets activation happens in various steps:
/// 1. Initialization with an Init call (variable value checks)
/// 2. Movelets are unblocked. They now have a static, or moving startpoint position and for example a countdown.
///    therefor the lines will now readjust to connecting the startpoint to their linepoints
/// 3. When a movelet sees a touch event that is close enough to the startpoit it turns the mover object visible
///
/// </summary>

// Added an interface to work around a problem with MonoDevelop 3.0.1:
// http://forums.xamarin.com/discussion/12010/parse-error-in-class-declaration-with-mixed-inheritance
// This is supposed to be fixed in Monodevelop 3.0.3.
public interface ITouchEverywhere
{
    bool OnTouch(AbstractedTouch touch);
}

public class Movelet : MonoBehaviour, ITouchEverywhere
{
    public enum State
    {
        Blocked,
        Hitable,
        Move,
        Ended,
    }

    public TrailRenderer moverObjectPrefab;
    public GameObject startPointObjectPrefab;
    public LineRenderer lineRendererPrefab;

    //unnessary to save config for lifecycle and turn, as this is per instance calculated
    [Serializable]
	public class LineSize
	{
		public float min;
		public float max;
	}

    public float maxDistance = 1;
    public Color inactiveColor = Color.gray;
    public Color activeColor = Color.white;

    public LineSize lineSize = new LineSize();

    public List<NextMoveRotation> startRotations = new List<NextMoveRotation>();

    public List<NextMoveRotation> consecutiveRotations = new List<NextMoveRotation>();

    [Serializable]
    public class NextMoveRotation
    {
        //betweew 360 and -360 to allow more than a full rotation
        public float minRotation;
        public float maxRotation;
    }

    //how long does the movelet stay active
    public List<int> timeToLiveInBeatsPerSegment = new List<int>();
    //after how manybeats until the end of life does the movelet begin to blink
    public int startBlinkIfBeats = 2;

    [Serializable]
    public class StateColor
    {
        public Color inactive = new Color32(80, 80, 80, 180);
        public Color active = Color.white;
        public Color hit = new Color32(50, 208, 86, 255);
        public Color fail = new Color32(208, 50, 70, 255);
    }
    //sets of colors to iterate through during one movelet lifetime
    public StateColor moveletColors = new StateColor();


    [Serializable]
    public class Effects
    {
        public ParticleSystem activate;
        public ParticleSystem destroy;
        public ParticleSystem breakOut;
        public ParticleSystem success;
        public ParticleSystem activationStartPoint;
    }
    public Effects effects = new Effects();

    // position of line end points
    private List<Vector3> positions = new List<Vector3>();
    private List<LineRenderer> lineRenderers = new List<LineRenderer>();

    //the moving dummy object to visualize the current active region
    private int slideId = -1;
    private int currentLineIndex = 0;

    private TrailRenderer moverObject;
    private Vector3 lastMoverObjectPosition;


    //particle systems and their starting time
    private ParticleSystem activationSystem;
    private ParticleSystem activationStartPointSystem;
    private ParticleSystem destroySystem;
    private ParticleSystem successSystem;
    private ParticleSystem breakOutSystem;
    private float timePerBeat;
    private int beatsToLiveRemaining;
    private float lifetime;
    private float startTime;

    #region state
    private State _state;
    //time to lerp the mover object after ending or activating the movelet
    private float moverObjectStartTime;

    //defines a simple start point, which visulizes the start point of this movelet
    //the object will be inactive until this movelet is inited (init sets up its color, too)
    private GameObject startPointObject;

    private bool deInitInProgress;
    #endregion

    #region externalAPI
    //for hit/failure indication and powerless counting
    public event Action onActivate;
    public event Action<bool> onEnd;

    #region PoolFunctions
    private static int objCount = 0;
    private static Dictionary<Movelet, List<Movelet>> moveletPool = new Dictionary<Movelet, List<Movelet>>();

    public static void ResetPool()
    {
        moveletPool.Clear();
    }
    /// <summary>
    /// the only way to get a movelet that is not actively used
    /// reuses an inactive pooled object for each movelet config (prefab) that
    /// is passed, or creates a new one
    /// </summary>
    public static Movelet FromPrefab(Movelet prefab)
    {
        //if there is no existing instance available, look through pool for unused movelet who used this prefab config
        if (!moveletPool.ContainsKey(prefab)) moveletPool[prefab] = new List<Movelet>();

        foreach (Movelet ml in moveletPool[prefab])
        {
            if (ml.IsReady()) return ml;
        }

        //no Instance available, create new one
        Movelet moveletObj = Instantiate(prefab) as Movelet;
        moveletPool[prefab].Add(moveletObj);
        return moveletObj;
    }
    #endregion
    #endregion

    #region internalFunctions
    //helper function to operate more straightforward on linerenderer count and points
    private int SegmentAmount { get { return positions.Count - 1; } }

    private LineRenderer CreateLineRenderer()
    {
        var lr = Instantiate(lineRendererPrefab) as LineRenderer;
        lr.useWorldSpace = false;
        lr.transform.parent = transform.parent;
        lr.transform.localRotation = Quaternion.identity;
        lr.transform.localPosition = Vector3.zero;
        lr.gameObject.name = "LineRenderer for " + gameObject.name;

        return lr;
    }
    private LineRenderer GetLineRenderer(int index)
    {
        if (index + 1 > lineRenderers.Count)
        {
            lineRenderers.Add(CreateLineRenderer());
        }
        lineRenderers[index].gameObject.SetActive(true);
        return lineRenderers[index];
    }

    public State state
    {
        get { return _state; }
        private set
        {
            if (_state != value)
            {
                _state = value;
            }
        }
    }

    /// <summary>
    /// Touch event is only accepted if movelet allows hitable resp. moveable touches
    /// update moverObject position with current touch
    /// </summary>
    public bool OnTouch(AbstractedTouch touch)
    {
        //startpoint
        if (state == State.Hitable)
        {
            //only one specific touch can be registered
            if (touch.phase == TouchPhase.Began)
            {
                Vector2 moveletPosition = positions[0];
                Vector2 touchPosition = (Vector2)transform.parent.InverseTransformPoint(touch.camWorldPosition);

                // Get the distance from click to moveLet
                float distance = Vector2.Distance(moveletPosition, touchPosition);

                if (distance <= maxDistance)
                {
                    state = State.Move;
                    InputManager.Get().UnRegisterFromTouchEvents(this);
                    FingerInputManager.Get().RegisterListener(touch.fingerId, this);

                    UpdatePosition(touchPosition);
                    moverObject.gameObject.SetActive(true);

                    SoundManager.PlaySfx("game_touchlet_hit");
                    slideId = SoundManager.PlaySfx("game_touchlet_slide");
                    return false;
                }
            }
        }
        //while inprogress, update position, check if movelet is still in range
        else if (state == State.Move)
        {
            //cheack if touch is still active and update position
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Began)
            {
                Vector2 touchPosition = (Vector2)transform.parent.InverseTransformPoint(touch.camWorldPosition);
                UpdatePosition(touchPosition);

                ValidateMover();
            }
            else
            {
                Debug.Log("other touch phase" + touch.phase);
                End(false);
            }
        }
        return true;
    }

    /// <summary>
    /// Stop movelet and player to follow the movelet
    /// unregister events for touches in order to allow multi-finger support
    /// play animation, then fade movelet
    /// </summary>
    private void End(bool success)
    {
        StopAllCoroutines();
        state = State.Ended;
        FingerInputManager.Get().UnRegisterListener(this);
        InputManager.Get().UnRegisterFromTouchEvents(this);
        if (slideId != -1)
            SoundManager.StopSound(slideId);

        if (success)
        {
            PlaySuccessSystem();
            PointManager.Get().GetAndAddPointsForMovelet(lifetime, Time.time - startTime, SegmentAmount);
            SetColor(moveletColors.hit);
        }
        else
        {
            SetColor(moveletColors.fail);
            StartCoroutine(MoveParticleSystem(false));

            SoundManager.PlaySfx("game_touchlet_death");
        }

        moverObject.time = timePerBeat * 0.25f;


        if (onEnd != null)
        {
            onEnd(success);
        }

        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        yield return new WaitForSeconds(timePerBeat);
        DeInit();
    }

    /// <summary>
    /// check if mover is in distance to next line's end point
    /// otherwise check its (approximated) distance to the line
    /// </summary>
    private void ValidateMover()
    {
        if (Vector3.Distance(moverObject.transform.localPosition, positions[currentLineIndex + 1]) < maxDistance)
        {
            currentLineIndex++;
            //if last linepoint has been reached, we've finished
            if (currentLineIndex + 1 == positions.Count)
            {
                moverObject.transform.localPosition = positions[currentLineIndex];
                End(true);
                return;
            }
        }


        Helper.LineToPointData ldata = Helper.DistanceAndClosestPointToLine(positions[currentLineIndex], positions[currentLineIndex + 1], moverObject.transform.localPosition);
        if (ldata.distance > maxDistance)
        {
            Debug.Log("too far away! " + ldata.distance);
            PlayBreakoutSystem();
            End(false);
        }
    }

    private void UpdatePosition(Vector3 position)
    {
        if (moverObject == null)
            return;

        lastMoverObjectPosition = moverObject.transform.localPosition;

        var movePos = moverObject.transform.localPosition;
        movePos.x = position.x;
        movePos.y = position.y;
        moverObject.transform.localPosition = movePos;
    }

    public void Unblock(bool firstItem)
    {
        if (state == State.Blocked)
        {
            state = State.Hitable;
            SetColor(moveletColors.active);
            InputManager.Get().RegisterForTouchEvents(this);
            startTime = Time.time;

            if (onActivate != null)
            {
                onActivate();
            }

            StartCoroutine(CountDown(firstItem));
            StartCoroutine(MoveParticleSystem(true));
            activationStartPointSystem.gameObject.SetActive(true);
        }
    }

    private IEnumerator CountDown(bool firstTime)
    {
        while (firstTime)
        {
            //do nothing until initialisation from outside finished
            yield return new WaitForSeconds(10);
        }

        while (beatsToLiveRemaining > 0)
        {
            yield return new WaitForSeconds(timePerBeat);
            beatsToLiveRemaining--;

            //blink as indicator
            if (startBlinkIfBeats == beatsToLiveRemaining)
            {
                StartCoroutine("Blink");
            }
        }

        //countdown finished and not Destroyed already
        if (state != State.Ended)
        {
            End(false);
        }
    }

    private IEnumerator Blink()
    {
        float duration = timePerBeat * beatsToLiveRemaining;
        float timerPerBlink = timePerBeat / 4;
        int blinkCount = 0;
        Color col = moveletColors.active;

        while (duration > 0)
        {
            col.a = blinkCount % 2 == 0 ? 0f : moveletColors.active.a;
            blinkCount++;
            SetColor(col);
            yield return new WaitForSeconds(timerPerBlink);
            duration -= timerPerBlink;
        }
        SetColor(moveletColors.fail);
    }
    #endregion

    void Awake()
    {
        name = "Movelet " + (++objCount);
    }

    private void InitStartPointObject(Vector3 startPoint)
    {
        if (startPointObject == null)
        {
            startPointObject = Instantiate(startPointObjectPrefab) as GameObject;
            startPointObject.transform.parent = transform.parent;
            startPointObject.transform.localRotation = Quaternion.identity;
            startPointObject.name = "StartPointObject for Movelet #" + objCount;
            startPointObject.SetActive(false);
        }

        startPointObject.transform.localPosition = startPoint + Vector3.forward * 0.001f;
    }

    private void InitMoverObject(Vector3 startPoint)
    {
        if (moverObject == null)
        {
            moverObject = Instantiate(moverObjectPrefab) as TrailRenderer;
            moverObject.transform.parent = transform.parent;
            moverObject.transform.localRotation = Quaternion.identity;
            moverObject.gameObject.name = "MoverObject for Movelet #" + objCount;
            moverObjectStartTime = moverObject.time;
        }

        moverObject.transform.localPosition = startPoint;
        moverObject.time = moverObjectStartTime;
    }

    private void InitParticleSystems(Vector3 startPoint)
    {
        if (activationSystem == null)
        {
            activationSystem = Instantiate(effects.activate) as ParticleSystem;
            activationSystem.transform.parent = transform.parent;
            activationSystem.gameObject.name = "Activation Particlesystem for Movelet # " + objCount;
        }
        activationSystem.transform.localPosition = startPoint;
        activationSystem.gameObject.SetActive(false);

        if (destroySystem == null)
        {
            destroySystem = Instantiate(effects.destroy) as ParticleSystem;
            destroySystem.transform.parent = transform.parent;
            destroySystem.gameObject.name = "Destroy Particlesystem for Movelet # " + objCount;
        }
        destroySystem.transform.localPosition = startPoint;
        destroySystem.gameObject.SetActive(false);

        if (breakOutSystem == null)
        {
            breakOutSystem = Instantiate(effects.breakOut) as ParticleSystem;
            breakOutSystem.transform.parent = transform.parent;
            breakOutSystem.gameObject.name = "Breakout Particlesystem for Movelet # " + objCount;
        }
        breakOutSystem.gameObject.SetActive(false);

        if (effects.success != null)
        {
            if (successSystem == null)
            {
                successSystem = Instantiate(effects.success) as ParticleSystem;
                successSystem.transform.parent = transform.parent;
                successSystem.gameObject.name = "Success Particlesystem for Movelet # " + objCount;
            }
            successSystem.gameObject.SetActive(false);
        }

        if (activationStartPointSystem == null)
        {
            activationStartPointSystem = Instantiate(effects.activationStartPoint) as ParticleSystem;
            activationStartPointSystem.transform.parent = transform.parent;
            activationStartPointSystem.gameObject.name = "Activation StartPoint Particlesystem for Movelet # " + objCount;
        }
        activationStartPointSystem.transform.localPosition = startPoint;
        activationStartPointSystem.gameObject.SetActive(false);
    }

    private IEnumerator MoveParticleSystem(bool activater)
    {
        ParticleSystem system = activater ? activationSystem : destroySystem;

        if (system != null)
        {
            Easing easing = Easing.Get();
            float timePerSegment = timePerBeat / SegmentAmount / 2;

            system.gameObject.SetActive(true);
            system.Play();

            //change position by keeping up with maximum distance to mover while travelling the lines
            for (int lineIndex = 0; lineIndex < SegmentAmount; lineIndex++)
            {
                var change = positions[lineIndex + 1] - positions[lineIndex];
                for (float timer = timePerSegment; timer > 0; timer -= Time.deltaTime)
                {
                    system.transform.localPosition = easing.VectorTween(Easing.Type.LINEAR, (timePerSegment - timer), positions[lineIndex], change, timePerSegment);
                    yield return null;
                }
            }

            system.Stop();


        }
    }

    private void PlayBreakoutSystem()
    {
        breakOutSystem.transform.localPosition = lastMoverObjectPosition;
        breakOutSystem.transform.LookAt(moverObject.transform);
        breakOutSystem.gameObject.SetActive(true);
        breakOutSystem.Play();
    }
    private void PlaySuccessSystem()
    {
        if (successSystem != null)
        {
            successSystem.transform.localPosition = lastMoverObjectPosition;
            successSystem.transform.LookAt(moverObject.transform);
            successSystem.gameObject.SetActive(true);
            successSystem.Play();
        }
    }

    //Init() has to be called from external after creating the movelet from prefab,
    //afterwards Unblock() has to be called on it, otherwise it won't blink or react to touches.
    public bool Init(Vector3 startPoint, Rect allowedSpace, int lineAmount, float timePerBeat)
    {

        state = State.Blocked;

        currentLineIndex = 0;

        if (consecutiveRotations.Count == 0 || startRotations.Count == 0)
        {
            Debug.LogError("no start rotations or no consecutive rotations set!");
            return false;
        }

        this.timePerBeat = timePerBeat;
        this.beatsToLiveRemaining = timeToLiveInBeatsPerSegment[lineAmount - 1];
        lifetime = beatsToLiveRemaining * timePerBeat;

        InitStartPointObject(startPoint);
        InitMoverObject(startPoint);
        InitParticleSystems(startPoint);

        //determine next point to get cursor back into allowed area
        Vector3 nextPoint = startPoint;

        //add start Point
        positions.Clear();
        positions.Add(nextPoint);

        //standart movement direction is downwards
        Vector3 lastDirection = Vector3.down;

        //add n moves to reach get some more points
        for (int i = 0; i < lineAmount; i++)
        {
            //try to get the next allowed point on the desired path
            //try up to 4 times, then continue with the next line

            bool foundThisRound = false;
            for (int j = 0; j < 4 && !foundThisRound; j++)
            {
                Vector3 currentPosition;


                //generate next movedirection from possible directions:
                //find possible directions and their minimum and maximum angle offset from last direction
                NextMoveRotation availablePath;
                if (i == 0)
                {
                    availablePath = startRotations[UnityEngine.Random.Range(0, startRotations.Count)];
                }
                else
                {
                    availablePath = consecutiveRotations[UnityEngine.Random.Range(0, consecutiveRotations.Count)];
                }
                //randomly select a discrete angle offset
                float angleOffset = UnityEngine.Random.Range(availablePath.minRotation, availablePath.maxRotation);

                //get a random rotation by using the rotation amount as angle and treat z axis as up direction
                Quaternion newDirAngle = Quaternion.AngleAxis(angleOffset, Vector3.forward);

                //multiply the next direction by the last direction, to preserve state
                Vector3 newDirection = newDirAngle * lastDirection;

                //the last step has to be distinguished with the actual step that should be done, so this lines lenght can be generated
                float lineLen = UnityEngine.Random.Range(lineSize.min, lineSize.max);

                //generate and check the next point
                currentPosition = nextPoint + newDirection * lineLen;
                if (allowedSpace.x < currentPosition.x
                    && (allowedSpace.x + allowedSpace.width) > currentPosition.x
                    && allowedSpace.y > currentPosition.y
                    && (allowedSpace.y - allowedSpace.height) < currentPosition.y)
                {
                    lastDirection = newDirection;
                    nextPoint += lastDirection * lineLen;

                    positions.Add(nextPoint);
                    foundThisRound = true;
                }
            }

        }

        //if we couldn't generate a path, we pause with this attempt, otherwise continue
        if (positions.Count == 1)
            return false;

        startPointObject.SetActive(true);

        DrawLineRenderers();

        SetColor(moveletColors.inactive);

        //finally time has come to show this movelet
        gameObject.SetActive(true);

        return true;
    }

    private void DrawLineRenderers()
    {
        //set up linerenderer
        for (int i = 0; i < positions.Count - 1; i++)
        {
            LineRenderer lr = GetLineRenderer(i);
            lr.SetVertexCount(2);

            lr.SetPosition(0, positions[i] + Vector3.forward);
            lr.SetPosition(1, positions[i + 1] + Vector3.forward);
        }

        for (int i = positions.Count; i < lineRenderers.Count; i++)
        {
            lineRenderers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides this movelet, immediately or after a short delay
    /// </summary>
    public void DeInit(bool immediately = false)
    {

        //object already deactivated or inprogress
        if (!gameObject.activeSelf || deInitInProgress)
        {
            return;
        }

        deInitInProgress = true;

        InputManager.Get().UnRegisterFromTouchEvents(this);
        FingerInputManager.Get().UnRegisterListener(this);

        if (immediately)
        {
            HideComplete();
        }
        else
        {
            StartCoroutine(HideCompleteDelayed(0.5f));
        }

    }

    private void HideComplete()
    {
        gameObject.SetActive(false);
        moverObject.gameObject.SetActive(false);
        activationSystem.gameObject.SetActive(false);
        destroySystem.gameObject.SetActive(false);
        startPointObject.SetActive(false);
        breakOutSystem.gameObject.SetActive(false);
        activationStartPointSystem.gameObject.SetActive(false);
        if (successSystem != null)
        {
            successSystem.gameObject.SetActive(false);
        }

        foreach (LineRenderer lr in lineRenderers)
        {
            Destroy(lr.gameObject);
        }
        lineRenderers.Clear();

        onActivate = null;
        onEnd = null;
        deInitInProgress = false;
    }
    private IEnumerator HideCompleteDelayed(float timer)
    {
        yield return new WaitForSeconds(timer);
        HideComplete();
    }

    #region movelet info
    public Vector3 GetEndPoint()
    {
        if (positions.Count == 0)
            return Vector3.zero;

        return positions[positions.Count - 1];
    }
    public Vector3 GetStartPoint()
    {
        if (positions.Count == 0)
            return Vector3.zero;

        return positions[0];
    }
    #endregion
    /// <summary>
    /// Uses color for all segments
    /// </summary>
    private void SetColor(Color col)
    {
        foreach (LineRenderer lr in lineRenderers)
        {
            lr.material.color = col;
        }
        startPointObject.renderer.material.color = col;
    }


    //a pooled movelet can be reused as soon as it is inactive
    private bool IsReady()
    {
        if (!gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

}
