/*
 * Moves a character tile by tile on a square grid when the left mouse button is clicked, and walks
 * it next to clicked interactable objects before triggering them. Update turns a click into a
 * target tile, and FindPath plans a four-direction A* route whose tiles go into pathQueue. The
 * FollowPath coroutine then steps through that queue with MoveToTile, updating currentTile after
 * each step. A tile is blocked when it is out of bounds or when a physics overlap test finds a
 * solid collider on it, so no separate map is stored. movementAllowed, isMoving and
 * pendingInteractable are shared by the input, walking and interaction code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickToMove : MonoBehaviour
{
    [Header("Grid Settings")]
    public float tileSize = 1f;
    public float moveSpeed = 8f;
    public Color gridColor = new Color(1f, 1f, 1f, 0.1f);

    [Header("Map Bounds")]
    public Vector2Int mapMin = new Vector2Int(-20, -20);
    /// <summary>
    /// Both corners are inclusive, so the default bounds give 41 by 41 tiles.
    /// </summary>
    public Vector2Int mapMax = new Vector2Int(20, 20);

    [Header("Pivot")]
    [Tooltip("Смещение по Y если пивот на ступнях (обычно = tileSize * 0.5)")]
    public float pivotYOffset = 0f;

    [Header("Grid Visual (optional)")]
    public bool showGrid = false;

    /// <summary>
    /// While false, Update ignores clicks and FollowPath stops before its next tile; AllowMovement
    /// or ReturnControl sets it again.
    /// </summary>
    public bool movementAllowed = true;
    /// <summary>
    /// Changes only after a step completes, so during a step it still names the tile being left;
    /// PlayerPersist also writes it after a scene load.
    /// </summary>
    public Vector2Int currentTile;

    /// <summary>
    /// Remaining tiles of the planned route, without the start tile; FollowPath dequeues one per
    /// step.
    /// </summary>
    private Queue<Vector2Int> pathQueue = new Queue<Vector2Int>();
    /// <summary>
    /// While true, Update drops every click, so a route cannot be changed mid-walk by clicking.
    /// </summary>
    private bool isMoving = false;
    private Coroutine moveCoroutine;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Vector2 lastDirection = Vector2.down;
    /// <summary>
    /// Triggered when FollowPath ends; a plain tile click, StopMovement or a blocked step clears
    /// it.
    /// </summary>
    private InteractableObject pendingInteractable;


    public void AllowMovement() { movementAllowed = true; }

    public void ReturnControl() { movementAllowed = true; }

    public void StopMovement()
    {
        movementAllowed = false;
        pathQueue.Clear();
        pendingInteractable = null;
        // All coroutines, so the step under way stops too and cannot leave currentTile behind.
        if (moveCoroutine != null) { StopAllCoroutines(); moveCoroutine = null; }
        isMoving = false;
        SetIdleAnimation();
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        currentTile = WorldToTile(transform.position);
        SnapToTile(currentTile);
        SetIdleAnimation();
    }

    private void Update()
    {
        // A click while walking is dropped, not queued.
        if (!movementAllowed) return;
        if (isMoving) return;
        if (IsAnyUIOpen()) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (IsPointerOverUI()) return;

            Vector3 clickWorld = GetMouseWorldPos();
            InteractableObject interactableClicked = GetInteractableAtPosition(clickWorld);

            // An interactable that reports CanInteract takes priority over walking to the clicked
            // tile; one that cannot interact falls through, and the click is handled as a plain
            // move.
            if (interactableClicked != null && interactableClicked.CanInteract)
            {
                MoveToInteractable(interactableClicked);
                return;
            }

            Vector2Int target = WorldToTile(clickWorld);
            // A click on the current tile, or on a blocked or out-of-bounds tile, does nothing.
            if (target == currentTile) return;
            if (!IsWalkable(target)) return;

            pendingInteractable = null;
            MoveAlongPath(target);
        }
    }

    private bool IsPointerOverUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// A missing singleton or panel counts as closed.
    /// </summary>
    private bool IsAnyUIOpen()
    {
        if (PauseMenu.Instance != null && PauseMenu.Instance.pausePanel != null && PauseMenu.Instance.pausePanel.activeSelf)
            return true;

        if (DialogueUIController.Instance != null && DialogueUIController.Instance.dialoguePanel != null && DialogueUIController.Instance.dialoguePanel.activeSelf)
            return true;

        if (RandomEventUIController.Instance != null && RandomEventUIController.Instance.IsShowing())
            return true;

        return false;
    }


    private void MoveToInteractable(InteractableObject interactable)
    {
        Vector3 targetPos;
        // Aims at the point of the collider closest to the player's tile, so a large object is
        // approached from the player's side; without a collider the object's position is used.
        Collider2D col = interactable.GetComponent<Collider2D>();
        if (col != null)
        {
            targetPos = col.ClosestPoint(TileToWorld(currentTile));
        }
        else
        {
            targetPos = interactable.transform.position;
        }

        Vector2Int targetTile = WorldToTile(targetPos);

        // Searches up to three rings around that tile; the ring search never returns the centre
        // tile itself.
        Vector2Int? adjacentTile = FindNearestWalkableTile(targetTile, 3);
        if (adjacentTile == null) return;

        // Already on the chosen tile: interact at once instead of planning an empty path.
        if (adjacentTile.Value == currentTile)
        {
            pendingInteractable = null;
            interactable.TriggerInteract();
            return;
        }

        pendingInteractable = interactable;
        MoveAlongPath(adjacentTile.Value);
    }

    private Vector2Int? FindNearestWalkableTile(Vector2Int center, int maxRadius = 1)
    {
        // Returns the walkable tile nearest to currentTile in the first ring that has one; ties
        // keep the first found, dx then dy ascending. For example, with center (5,5), currentTile
        // (2,5) and all tiles free, ring 1 yields (4,5) at distance 2. Returns null if no ring up
        // to maxRadius has a free tile.
        for (int radius = 1; radius <= maxRadius; radius++)
        {
            Vector2Int? best = null;
            float bestDist = float.MaxValue;

            for (int dx = -radius; dx <= radius; dx++)
            {
                for (int dy = -radius; dy <= radius; dy++)
                {
                    // Keeps only the ring's border: 8 cells at radius 1, 16 at radius 2.
                    if (Mathf.Abs(dx) != radius && Mathf.Abs(dy) != radius) continue;

                    Vector2Int candidate = center + new Vector2Int(dx, dy);
                    if (!IsWalkable(candidate)) continue;
                    if (!InBounds(candidate)) continue;

                    float dist = Vector2Int.Distance(candidate, currentTile);
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        best = candidate;
                    }
                }
            }

            if (best != null) return best;
        }
        return null;
    }

    private void MoveAlongPath(Vector2Int targetTile)
    {
        List<Vector2Int> path = FindPath(currentTile, targetTile);
        // A null result (target unreachable or search cap hit) or an empty path (start equals
        // target) leaves the character where it is.
        if (path == null || path.Count == 0) return;

        pathQueue.Clear();
        foreach (Vector2Int tile in path) pathQueue.Enqueue(tile);
        // Stops a running walk before starting another, so two FollowPath loops never drain the
        // same queue.
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(FollowPath());
    }

    private IEnumerator FollowPath()
    {
        isMoving = true;

        while (pathQueue.Count > 0)
        {
            // A cleared movementAllowed halts the walk after the current tile finishes; StopMovement
            // halts it mid-step.
            if (!movementAllowed) break;

            Vector2Int nextTile = pathQueue.Dequeue();

            // Re-checks each tile before stepping, since colliders may have moved since the path
            // was planned; the walk stops and the pending interaction is dropped, as the player
            // did not reach the object.
            if (IsBlockedByCollider(nextTile)) { pathQueue.Clear(); pendingInteractable = null; break; }
            yield return StartCoroutine(MoveToTile(nextTile));
            currentTile = nextTile;
        }

        isMoving = false;
        SetIdleAnimation();

        if (pendingInteractable != null)
        {
            // Copies and clears the field before triggering, so a handler that sets up a new
            // interaction is not overwritten afterwards.
            InteractableObject io = pendingInteractable;
            pendingInteractable = null;
            io.TriggerInteract();
        }
    }

    private IEnumerator MoveToTile(Vector2Int tile)
    {
        Vector3 startPos = transform.position;
        Vector3 endPos = TileToWorld(tile);
        float elapsed = 0f;
        // Each step takes tileSize / moveSpeed seconds; with the defaults that is 1 / 8 = 0.125 s,
        // about eight tiles a second.
        float duration = tileSize / moveSpeed;

        Vector2 dir = (endPos - startPos).normalized;
        // Stored so that the idle pose after the walk faces the direction of the last step.
        lastDirection = dir;
        SetWalkAnimation(dir);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Vector3.Lerp clamps its factor at 1, so a long final frame cannot overshoot; the
            // assignment after the loop then lands exactly on the tile.
            transform.position = Vector3.Lerp(startPos, endPos, elapsed / duration);
            yield return null;
        }
        transform.position = endPos;
    }

    private bool IsBlockedByCollider(Vector2Int tile)
    {
        Vector3 world = TileToWorld(tile);
        // The box is 80% of a tile, 0.8 by 0.8 with tileSize 1, so a collider that only reaches
        // the edge of a neighbouring tile does not block this one. The character's own collider
        // and triggers are skipped; any other collider blocks.
        Collider2D[] hits = Physics2D.OverlapBoxAll(world, Vector2.one * tileSize * 0.8f, 0f);
        foreach (var col in hits)
        {
            if (col.gameObject == gameObject) continue;
            if (col.isTrigger) continue;
            return true;
        }
        return false;
    }

    private void SetWalkAnimation(Vector2 dir)
    {
        ApplyToAnimator(dir, isMoving: true);
    }

    private void SetIdleAnimation()
    {
        ApplyToAnimator(lastDirection, isMoving: false);
    }
    public void PlayInteract()
    {
        if (animator != null)
            animator.SetTrigger("Interact");
    }

    private void ApplyToAnimator(Vector2 dir, bool isMoving)
    {
        if (animator == null) return;

        Vector2 snapped = SnapDirection(dir);

        // 0 = Down(Front), 1 = Up(Back), 2 = Right(Side)
        int dirInt;
        if (Mathf.Abs(snapped.x) > 0.1f) dirInt = 2;
        else if (snapped.y > 0) dirInt = 1;
        else dirInt = 0;

        animator.SetBool("IsMoving", isMoving);
        animator.SetInteger("Direction", dirInt);

        // flipX changes only on horizontal movement, so up and down steps keep the previous flip;
        // it is true when facing right.
        if (spriteRenderer != null && Mathf.Abs(snapped.x) > 0.1f)
            spriteRenderer.flipX = snapped.x > 0;
    }
    private static Vector2 SnapDirection(Vector2 dir)
    {
        // The dominant axis wins and ties go horizontal: (0.6, -0.8) snaps to down, (0.7, 0.7) to
        // right, and a zero vector to right.
        if (Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
            return dir.x >= 0 ? Vector2.right : Vector2.left;
        return dir.y >= 0 ? Vector2.up : Vector2.down;
    }

    private List<Vector2Int> FindPath(Vector2Int start, Vector2Int goal)
    {
        // The open list is scanned linearly for the lowest F, and ties keep the earliest entry.
        // After 500 expansions the search gives up and returns null, as it does when the open list
        // runs dry, so distant or walled-off targets count as unreachable.
        List<AStarNode> open = new List<AStarNode>();
        HashSet<Vector2Int> closed = new HashSet<Vector2Int>();
        Dictionary<Vector2Int, AStarNode> allNodes = new Dictionary<Vector2Int, AStarNode>();

        AStarNode startNode = new AStarNode(start, null, 0, Heuristic(start, goal));
        open.Add(startNode);
        allNodes[start] = startNode;

        int iterations = 0;
        while (open.Count > 0 && iterations++ < 500)
        {
            AStarNode current = open[0];
            for (int i = 1; i < open.Count; i++)
                if (open[i].F < current.F) current = open[i];

            if (current.pos == goal)
                return ReconstructPath(current);

            open.Remove(current);
            closed.Add(current.pos);

            foreach (var (dir, cost) in GetNeighbourDirs())
            {
                Vector2Int neighbourPos = current.pos + dir;

                if (closed.Contains(neighbourPos)) continue;
                if (!IsWalkable(neighbourPos)) continue;
                if (!InBounds(neighbourPos)) continue;

                float newG = current.G + cost;
                // A cheaper route to a known tile replaces that tile's node in allNodes and in the
                // open list with a new node.
                if (!allNodes.ContainsKey(neighbourPos) || newG < allNodes[neighbourPos].G)
                {
                    AStarNode neighbour = new AStarNode(neighbourPos, current, newG, Heuristic(neighbourPos, goal));
                    allNodes[neighbourPos] = neighbour;

                    bool found = false;
                    for (int i = 0; i < open.Count; i++)
                        if (open[i].pos == neighbourPos) { open[i] = neighbour; found = true; break; }
                    if (!found) open.Add(neighbour);
                }
            }
        }

        return null;
    }

    private List<Vector2Int> ReconstructPath(AStarNode node)
    {
        var path = new List<Vector2Int>();
        // Stops at the start node, whose parent is null, so the path excludes the start: from
        // (0,0) to (2,0) it is [(1,0), (2,0)], and a start equal to the goal gives an empty list.
        while (node.parent != null) { path.Insert(0, node.pos); node = node.parent; }
        return path;
    }

    private float Heuristic(Vector2Int a, Vector2Int b)
    {
        // Manhattan distance never exceeds the true cost when moves go in four directions at cost
        // 1, so the goal is reached along a shortest route.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    private (Vector2Int dir, float cost)[] GetNeighbourDirs()
    {
        return _neighbourDirs;
    }
    private static readonly (Vector2Int, float)[] _neighbourDirs = new[]
    {
        (Vector2Int.up, 1f), (Vector2Int.down, 1f),
        (Vector2Int.left, 1f), (Vector2Int.right, 1f)
    };

    private InteractableObject GetInteractableAtPosition(Vector3 worldPos)
    {
        // Only one collider at the point is considered; the InteractableObject may be on it or on
        // a parent.
        Collider2D col = Physics2D.OverlapPoint(worldPos);
        if (col == null) return null;

        InteractableObject io = col.GetComponent<InteractableObject>();
        if (io == null)
            io = col.GetComponentInParent<InteractableObject>();
        return io;
    }

    public bool IsWalkable(Vector2Int tile)
    {
        return InBounds(tile) && !IsBlockedByCollider(tile);
    }

    private bool InBounds(Vector2Int tile)
    {
        return tile.x >= mapMin.x && tile.x <= mapMax.x
            && tile.y >= mapMin.y && tile.y <= mapMax.y;
    }

    public Vector2Int WorldToTile(Vector3 worldPos)
    {
        // Mathf.RoundToInt sends halves to the even integer, so with tileSize 1, x = 2.5 gives
        // tile 2 and x = 3.5 gives tile 4.
        return new Vector2Int(
            Mathf.RoundToInt(worldPos.x / tileSize),
            Mathf.RoundToInt(worldPos.y / tileSize)
        );
    }

    public Vector3 TileToWorld(Vector2Int tile)
    {
        return new Vector3(tile.x * tileSize, tile.y * tileSize + pivotYOffset, 0f);
    }

    private void SnapToTile(Vector2Int tile)
    {
        transform.position = TileToWorld(tile);
    }

    public Vector3 GetWorldPosition() => transform.position;

    private Vector3 GetMouseWorldPos()
    {
        Camera cam = Camera.main;
        // Without a main camera the click maps to the origin.
        if (cam == null) return Vector3.zero;

        Vector3 mousePos = Input.mousePosition;
        // Depth is set to the camera's distance from z = 0, so for a camera on the z axis the
        // point lands on the tiles' plane.
        mousePos.z = Mathf.Abs(cam.transform.position.z);
        return cam.ScreenToWorldPoint(mousePos);
    }

    private void OnDrawGizmos()
    {
        if (!showGrid) return;

        for (int x = mapMin.x; x <= mapMax.x; x++)
        {
            for (int y = mapMin.y; y <= mapMax.y; y++)
            {
                Vector3 tileCenter = new Vector3(x * tileSize, y * tileSize, 0);

                // Only in play mode are tiles coloured by IsWalkable, with blocked tiles in red;
                // in the editor every tile uses gridColor.
                if (Application.isPlaying)
                    Gizmos.color = IsWalkable(new Vector2Int(x, y))
                        ? gridColor
                        : new Color(1f, 0f, 0f, 0.3f);
                else
                    Gizmos.color = gridColor;

                Gizmos.DrawWireCube(tileCenter, Vector3.one * tileSize * 0.95f);
            }
        }
    }

    /// <summary>
    /// G is the route cost from the start and H the heuristic estimate to the goal; F, their sum,
    /// picks the next node, and parent links rebuild the path.
    /// </summary>
    private class AStarNode
    {
        public Vector2Int pos;
        public AStarNode parent;
        public float G;
        public float H;
        public float F => G + H;

        public AStarNode(Vector2Int pos, AStarNode parent, float g, float h)
        {
            this.pos = pos;
            this.parent = parent;
            G = g;
            H = h;
        }
    }
}
