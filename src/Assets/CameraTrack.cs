/*
 * Moves a camera around a rectangular field on a closed ring of eight waypoints. There is one
 * waypoint at each corner and one at each edge midpoint, raised by height and pushed outward by
 * the pads. Field size is read from the field settings at Awake and again whenever Field3D fires
 * onFieldUpdate; each read rebuilds the waypoints and keeps the camera at the same fraction of its
 * current leg. While autoMove is set, each fixed step walks the camera along the ring toward the
 * field centre.
 */
using UnityEngine;

public class CameraTrack : MonoBehaviour
{
    public Transform cam;
    private Field3D field;

    private Vector3 centre = Vector3.zero;
    private Vector3 corner;
    private Track track = new Track();

    public float movespeed;
    public float height = 20f;
    public float cornerPad = 20f;
    public float lengthPad = 40f;
    public float widthPad = 100f;

    [SerializeField]
    private float width;
    [SerializeField]
    private float length;

    public bool autoMove;

    private FieldSettings settings;

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed time step, so each call moves the
    /// camera movespeed times that step.
    /// </summary>
    void FixedUpdate()
    {
        track.DrawTrack(Time.deltaTime);
        Debug.DrawLine(Camera.main.transform.position, centre, Color.red, Time.deltaTime);

        if (autoMove) {
            MoveAlongTrack(Time.deltaTime);
        }
    }

    void Awake()
    {
        field = GetComponent<Field3D>();
        settings = SimulationSettings.Instance.fieldSettings;

        InitializeFieldDimensions();
        // Removed again in OnDestroy so the field no longer calls this component after it is gone.
        field.onFieldUpdate += UpdateFieldDimensions;
    }

    void OnDestroy()
    {
        field.onFieldUpdate -= UpdateFieldDimensions;
    }

    public void SetCameraFieldRotation()
    {
        // Resetting restarts the camera from the (-1,-1) corner node. Camera.main is placed at cam
        // and parented to it, so it then follows every move of cam.
        track.reset();
        track.UpdateDimensions(this);
        Camera.main.transform.position = cam.transform.position;
        Camera.main.transform.parent = cam;
        cam.transform.position = track.start.position;
        cam.transform.LookAt(centre);
        Camera.main.transform.LookAt(centre);

        autoMove = true;
    }

    public void SetCameraArcherView()
    {
        autoMove = false;

        float aspect = (float)Screen.width / Screen.height;
        // Converts the vertical field of view to a horizontal one. With vFov 60 and aspect 16/9,
        // tan 30° ≈ 0.577 times 1.778 ≈ 1.026, so hFov ≈ 91.4°.
        float hFov = 2f * Mathf.Atan(Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad) * aspect) * Mathf.Rad2Deg;

        Vector3 pos = corner + Vector3.forward * (length - 50f) + Vector3.right * (width/2f);

        float distance;
        // Narrow fields are framed to show 140 units on the screen's vertical axis (vFov 60 gives
        // 70/0.577 ≈ 121 up). Wider fields fit the full width instead: width 300 with hFov 91.4°
        // gives 150/1.026 ≈ 146.
        if (width < 140f * aspect)
        {
            distance = 70f / Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad);
        } else
        {
            distance = width / 2f / Mathf.Tan((hFov) / 2f * Mathf.Deg2Rad);
        }

        cam.transform.position = pos + Vector3.up * distance;
        cam.transform.LookAt(pos);
    }

    public void SetShootingGalleryView()
    {
        autoMove = false;
        ShootingRangeManager.SetCamera();
    }

    public void InitializeFieldDimensions()
    {
        var dims = settings.GetFieldDimensions();
        var newWidth = dims.Item1;
        var newLength = dims.Item2;

        width = newWidth * settings.cellWidth;
        length = newLength * settings.cellLength;
        // Tiles are centred on index times cell size, so the field's outer corner lies half a cell
        // back on each axis. The centre is the midpoint between that corner and the opposite one.
        corner = new Vector3(-settings.cellWidth / 2f, 0, -settings.cellLength / 2f);
        centre = Vector3.Lerp(corner, corner + transform.right * width + transform.forward * length, 0.5f);

        track.UpdateDimensions(this);
    }

    public void UpdateFieldDimensions()
    {
        var dims = settings.GetFieldDimensions();
        var newWidth = dims.Item1;
        var newLength = dims.Item2;

        width = newWidth * settings.cellWidth;
        length = newLength * settings.cellLength;
        corner = new Vector3(-settings.cellWidth / 2f, 0, -settings.cellLength / 2f);
        centre = Vector3.Lerp(corner, corner + transform.right * width + transform.forward * length, 0.5f);

        // Progress is taken on the old leg before the nodes move, so the camera lands at the same
        // fraction of the resized leg.
        float progress = track.GetProgress(cam.position);
        track.UpdateDimensions(this);
        cam.position = track.GetNewPosition(progress);
    }

    /// <summary>
    /// Moves the camera along the track, also keeping the camera to the
    /// centre of the field.
    /// </summary>
    /// <param name="dTime">The time since the last frame</param>
    private void MoveAlongTrack(float dTime)
    {
        // Spends this step's travel budget across as many legs as it covers. Example: a budget of
        // 10 with 4 left to the next node moves 4, advances, then moves up to 6 along the next
        // leg. A budget of zero stops at once.
        float remainingDist = movespeed * dTime;
        while (true) {
            Vector3 target = track.NextPosition();
            var currPos = cam.transform.position;
            float dist = (currPos - target).magnitude;
            dist = Mathf.Clamp(dist, 0, remainingDist);
            cam.transform.position = Vector3.MoveTowards(cam.transform.position, target, remainingDist);
            // Equality means the budget ran out before or exactly at the node, so current is not
            // advanced.
            if (dist == remainingDist) break;
            remainingDist -= dist;
            track.advance();
        }
        cam.transform.LookAt(centre);
    }

    private Vector3 GetTrackPosition(int across, int up)
    {
        float padAcross, padUp;
        // Edge midpoints use widthPad across and lengthPad up; only the four corners use
        // cornerPad. For example, node (1,0) with width 100 and widthPad 100 sits 150 to the right
        // of the centre.
        if (across == 0 || up == 0)
        {
            padAcross = widthPad;
            padUp = lengthPad;
        } else
        {
            padAcross = cornerPad;
            padUp = cornerPad;
        }
        return centre + new Vector3((width / 2f + padAcross)*across, height, (length / 2f + padUp)*up);
    }

    class Track
    {
        public Node start;
        public Node current;

        public Track()
        {
            // The offsets trace (-1,-1), (0,-1), (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), and
            // the last node links back to start so advance never runs off the end.
            start = new Node(-1, -1);
            start.CreateNext(1, 0)
                .CreateNext(1, 0)
                .CreateNext(0, 1)
                .CreateNext(0, 1)
                .CreateNext(-1, 0)
                .CreateNext(-1, 0)
                .CreateNext(0, -1)
                .next = start;
            current = start;
        }

        public Vector3 NextPosition()
        {
            return current.next.position;
        }

        public void advance()
        {
            current = current.next;
        }

        public void reset()
        {
            current = start;
        }

        public float GetProgress(Vector3 camPosition)
        {
            // The fraction of the current leg covered is the distance from the current node over
            // the leg length; Vector3.Lerp then clamps it to 0..1.
            return (camPosition - current.position).magnitude / (current.position - NextPosition()).magnitude;
        }

        public Vector3 GetNewPosition(float progress)
        {
            return Vector3.Lerp(current.position, NextPosition(), progress);
        }

        public void UpdateDimensions(CameraTrack track)
        {
            var n = start;
            for (int r = 0; r < 8; r++)
            {
                n = n.next;
                n.position = track.GetTrackPosition(n.posx, n.posy);
            }
        }

        public void DrawTrack(float time)
        {
            var n = start;
            var draw = true;
            Color c;
            for (int r = 0; r < 8; r++)
            {
                c = (draw) ? Color.red : Color.yellow;
                draw = !draw;
                n = n.next;
                n.DrawLeg(time, c);
            }
        }

        public Vector3 GetForwardNodePosition()
        {
            return start.next.position;
        }
    }

    class Node
    {
        public Vector3 position;

        public Node next;
        public Node last;

        public int posx;
        public int posy;

        public Node(int x, int y)
        {
            posx = x;
            posy = y;
        }

        public Node CreateNext(int moveX, int moveY)
        {
            next = new Node(posx + moveX, posy + moveY);
            next.last = this;
            return next;
        }

        public void DrawLeg(float time, Color color)
        {
            Debug.DrawLine(position, next.position, color, time);
        }
    }
}
