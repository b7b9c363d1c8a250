/*
 * Maps a board collider to a grid of tiles and back, and turns pointer clicks and drags into tile
 * events for LogicInterface. Tile x runs along world z and tile y along negative world x, and a
 * flat tile index is x times the height plus y. The component also keeps one recorded additive
 * environment scene, hiding and restoring its root objects between missions. It spawns persistent
 * and one-shot particle effects by name, and draws tile highlights and path lines from pools of
 * persistent objects. Three small LIFO pools at the end reuse scene objects, UI widgets and plain
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Tile = UnityEngine.Vector2Int;

public class GameBoard : MonoBehaviour
{
    /// <summary>
    /// Board size in tiles: _width counts tiles along world z and _height along world x. Both are
    /// read in Awake to size lists, pools and tile sizes, so changing them later resizes none of
    /// these.
    /// </summary>
    public int _width = 5;
    public int _height = 7;

    public bool DrawDebugGrid;

    public GameObject HighlightPrefab;
    public GameObject SmallHighlightPrefab;
    public GameObject SpawnHighlightPrefab;
    public GameObject SpawnHighlightStrongPrefab;
    public GameObject DangerZonePrefab;

    /// <summary>
    /// Per-effect settings: worldSpace keeps the prefab's own rotation instead of the unit's, and
    /// onHead raises the spawn point by the unit's head offset.
    /// </summary>
    [Serializable]
    public struct FX {
        public GameObject prefab;
        public bool worldSpace;
        public bool onHead;
    }
    
    public FX Stun;
    public FX BuffDamage;
    public FX BuffHealth;
    public FX BuffArmor;
    public FX BuffMove;
    public FX BuffRange;
    public FX MindControl;
    public FX Invisible;

    public GameObject SpawningFX;
    public GameObject FireballFX;
    public GameObject LifeStealFX;
    public GameObject BurrowFX;

    /// <summary>
    /// World size of one tile, set in Awake from the collider bounds; e.g. a collider 10 units deep
    /// along z with _width 5 gives a _tileWidth of 2.
    /// </summary>
    private float _tileWidth;
    private float _tileHeight;

    public static GameBoard Instance;
    
    List<GameObject> _highlights;
    private GameObjectPool _highlightsPool;    
    
    List<GameObject> _spawnHighlights;
    private GameObjectPool _spawnHighlightsPool;

    List<GameObject> _spawnHighlightsStrong;
    private GameObjectPool _spawnHighlightsStrongPool;
    
    List<GameObject> _smallHighlights;
    private GameObjectPool _smallHighlightsPool;

    /// <summary>
    /// Reused by FlashHighlights to hold the world centres of the tiles to flash, so no list is
    /// allocated per call.
    /// </summary>
    List<Vector3> _flashingCache;

    private List<Pathing.Node> _path = new List<Pathing.Node>();

    Collider _collider;
    Camera _camera;

    /// <summary>
    /// True between a drag the logic accepted and its drop; while set, clicks are ignored and drag
    /// moves are forwarded.
    /// </summary>
    bool _dragging = false;
    
    Scene _environmentScene;
    /// <summary>
    /// The most recent environment load; a finishing load that is not this one knows a later call
    /// replaced it.
    /// </summary>
    AsyncOperation _sceneLoadInProgress;
    /// <summary>
    /// Whether the environment roots are currently shown; ActivateEnvironment returns early when
    /// asked for the state it already has.
    /// </summary>
    bool _environmentLoaded;
    /// <summary>
    /// Holds only the latest LoadEnvironment call's callback; an earlier call's callback is
    /// overwritten.
    /// </summary>
    UnityInterface.OnEnvironmentLoaded _callback;

    Dictionary<string, bool> _sceneActivation = new Dictionary<string, bool>(); // backed up state of the environment scene before deactivating it

    public int Width { get { return _width; } }
    public int Height { get { return _height; } }
    public float TileWidth { get { return _tileWidth; } }
    public float TileHeight { get { return _tileHeight; } }

    /// <summary>
    /// Looks up Camera.main on first use and caches it, querying again while the result is null.
    /// </summary>
    public Camera Camera { get {
            if (_camera == null) {
                _camera = Camera.main;
            }
            return _camera;
        } }

    void Awake() {
        // Set first so components reading GameBoard.Instance in their own Start, such as HUD, find
        // this board.
        Instance = this;
        _collider = GetComponent<Collider>();
        _flashingCache = new List<Vector3>(_width * _height);
        _highlights = new List<GameObject>(_width * _height);
        _spawnHighlights = new List<GameObject>(16); // max wraith moves
        _spawnHighlightsStrong = new List<GameObject>(16); // max wraith moves
        _smallHighlights = new List<GameObject>(16); // melee attack
        
        // Each factory marks new objects DontDestroyOnLoad, so pooled highlights survive scene
        // loads. The capacity only presizes the free list; the pool still grows on demand.
        _highlightsPool = new GameObjectPool((Vector3 pos, Quaternion rot) => {
            var go = Instantiate(HighlightPrefab, pos, rot);
            DontDestroyOnLoad(go);
            return go;
        }, _width * _height);

        _spawnHighlightsPool = new GameObjectPool((Vector3 pos, Quaternion rot) => {
            var go = Instantiate(SpawnHighlightPrefab, pos, rot);
            DontDestroyOnLoad(go);
            return go;
        }, _width * _height);

        _spawnHighlightsStrongPool = new GameObjectPool((Vector3 pos, Quaternion rot) => {
            var go = Instantiate(SpawnHighlightStrongPrefab, pos, rot);
            DontDestroyOnLoad(go);
            return go;
        }, _width * _height);

        _smallHighlightsPool = new GameObjectPool((Vector3 pos, Quaternion rot) => {
            var go = Instantiate(SmallHighlightPrefab, pos, rot);
            DontDestroyOnLoad(go);
            return go;
        }, 16);

        // Uses world-space bounds, so the board's scale at Awake is baked in. Tile width divides
        // the z extent by _width, and tile height divides the x extent by _height.
        _tileWidth = 2 * _collider.bounds.extents.z / _width;
        _tileHeight = 2 * _collider.bounds.extents.x / _height;

        new BoardLogic();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        DebugDrawGrid();
		// Advances the game logic by the frame's elapsed time.
		LogicInterface.Update(UnityEngine.Time.deltaTime);
    }

    public void Load(string missionName, LogicInterface.LoadCompleted cb) {
        LogicInterface.Load(missionName, cb);
    }

    /// <summary>
    /// Drag state is reset so a drag cut short by unloading does not swallow later clicks. In
    /// editor mode the environment stays visible. A scene name other than null is the test that an
    /// environment scene is recorded.
    /// </summary>
    public void Unload(bool editorMode) {
        _dragging = false;
        LogicInterface.Unload();
        if(!editorMode && _environmentScene.name != null) {
            ActivateEnvironment(_environmentScene, false);
        }
    }

    /// <summary>
    /// Shifts the point relative to the board centre and flips x so tile y grows toward negative
    /// world x. Each axis is normalised to 0..1 over the collider's full extent, scaled by the tile
    /// count and truncated. Example: width 5, z extent 5, a point 3 units past the centre in z
    /// gives (3 + 5) / 10 = 0.8, and 0.8 * 5 = 4, so tile x is 4. Truncation toward zero maps
    /// points just outside the low edge to 0.
    /// </summary>
    public Vector2Int World2Tile(Vector3 pos) {
        var col = _collider;

        var relativeTileVertical = (pos.z - gameObject.transform.position.z);
        var relativeTileHorizontal = -(pos.x - gameObject.transform.position.x);

        var normalizedTileVertical = (relativeTileVertical + col.bounds.extents.z) / (2 * col.bounds.extents.z);
        var normalizedTileHorizontal = (relativeTileHorizontal + col.bounds.extents.x) / (2 * col.bounds.extents.x);

        var tileVertical = normalizedTileVertical * _width;
        var tileHorizontal = normalizedTileHorizontal * _height;

        return new Vector2Int((int)tileVertical, (int)tileHorizontal);
    }

    /// <summary>
    /// Inverse of World2Tile, giving the tile centre at the board's height: tile index times tile
    /// size, plus half a tile, minus the extent. With tile width 2 and z extent 5, tile x 4 gives 4
    /// * 2 + 1 - 5 = 4 units past the centre. That point lies inside the range 3..5, which
    /// World2Tile maps back to tile 4.
    /// </summary>
    public Vector3 Tile2World(int tileX, int tileY) {
        float wPosX = tileY * _tileHeight + _tileHeight / 2;
        wPosX -= _collider.bounds.extents.x;

        float wPosZ = tileX * _tileWidth + _tileWidth / 2;
        wPosZ -= _collider.bounds.extents.z;

        return new Vector3(-wPosX, 0, wPosZ) + gameObject.transform.position;
    }

    /// <summary>
    /// Corner helpers offset the centre by half a tile on each axis: top means smaller world x and
    /// left means smaller world z.
    /// </summary>
    public Vector3 Tile2TopLeft(int tileX, int tileY) {
        var pos = Tile2World(tileX, tileY);
        pos.x -= _tileHeight / 2;
        pos.z -= _tileWidth / 2;
        return pos;
    }

    public Vector3 Tile2TopRight(int tileX, int tileY) {
        var pos = Tile2World(tileX, tileY);
        pos.x -= _tileHeight / 2;
        pos.z += _tileWidth / 2;
        return pos;
    }

    public Vector3 Tile2BottomLeft(int tileX, int tileY) {
        var pos = Tile2World(tileX, tileY);
        pos.x += _tileHeight / 2;
        pos.z -= _tileWidth / 2;
        return pos;
    }

    public Vector3 Tile2BottomRight(int tileX, int tileY) {
        var pos = Tile2World(tileX, tileY);
        pos.x += _tileHeight / 2;
        pos.z += _tileWidth / 2;
        return pos;
    }

    /// <summary>
    /// Casts a ray from the screen point and accepts only a first hit on this board's own collider,
    /// so anything in front of the board blocks the click. On a miss, or with no camera, the tile
    /// is zero and the result is false.
    /// </summary>
    public bool FindTileClicked(Vector2 mousePosition, out Vector2Int tile) {
        var cam = Camera;
        if(cam != null) {
            var ray = cam.ScreenPointToRay(mousePosition);
            RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo)) {
				if(hitInfo.collider.gameObject == gameObject) {
					tile = World2Tile(hitInfo.point);
					return true;
				}
			}
		} else {
			Debug.Log("Camera null");
		}

        tile = Vector2Int.zero;
        return false;
    }

    /// <summary>
    /// Clicks are ignored during a drag. A hit goes to the logic as a tile click, and a click off
    /// the board deselects.
    /// </summary>
    public void OnClick(Vector2 mousePosition) {
        if(_dragging)
            return;

        if(FindTileClicked(mousePosition, out Vector2Int tile)) {
            LogicInterface.OnTileClicked(tile.x, tile.y);
        } else {
            LogicInterface.OnTilesDeselected();
        }
    }

    public void OnBeginDrag(Vector2 mousePosition) {
        if(FindTileClicked(mousePosition, out Vector2Int tile)) {
            // The logic decides whether the drag starts; a press off the board leaves _dragging
            // unchanged.
            _dragging = LogicInterface.OnBeginDrag(tile.x, tile.y);
        }
    }

    public void OnDrag(Vector2 mousePosition) {
        if(_dragging) { // LogicInterface.OnBeginDrag might fail (wrong unit for example). we want to ignore the whole drag in that case
            if(FindTileClicked(mousePosition, out Vector2Int tile)) {
                LogicInterface.OnDrag(tile.x, tile.y);
            }
        }
    }

    /// <summary>
    /// Clears the flag before calling the logic, so a second drop for the same gesture does
    /// nothing. Releasing off the board cancels the drag instead of dropping.
    /// </summary>
    public void OnDrop(Vector2 mousePosition) {
        if(_dragging) {
            _dragging = false;
            if(FindTileClicked(mousePosition, out Vector2Int tile)) {
                LogicInterface.OnDrop(tile.x, tile.y);
            } else {
                LogicInterface.CancelDrag();
            }
        }
    }

    /// <summary>
    /// Flat index with y varying fastest; with _height 7, tile (2, 3) is 2 * 7 + 3 = 17, and
    /// indices run from 0 to GetSize() - 1.
    /// </summary>
    public int GetOffset(int x, int y) {
        return x * _height + y;
    }

    public int GetSize() {
        return _width * _height;
    }

    /// <summary>
    /// Requesting the scene already recorded only reactivates it and runs the callback at once. Any
    /// other recorded scene is unloaded before the new one loads additively. In that case the
    /// callback runs from WaitEnvironmentLoaded once the load ends.
    /// </summary>
    public void LoadEnvironment(string sceneName, UnityInterface.OnEnvironmentLoaded callback = null) {
        System.GC.Collect();
        _callback = callback;
        if(_environmentScene.name != null) {
            if(_environmentScene.name == sceneName) {
                ActivateEnvironment(_environmentScene, true);
                _callback?.Invoke();
                return;
            } else {
                SceneManager.UnloadScene(_environmentScene);
                // Forgotten at once, so a call made before the new scene is loaded neither reuses
                // nor unloads it again.
                _environmentScene = default(Scene);
                Resources.UnloadUnusedAssets();
            }
        }
        _sceneLoadInProgress = SceneManager.LoadSceneAsync(sceneName, new LoadSceneParameters { loadSceneMode = LoadSceneMode.Additive });
        StartCoroutine(WaitEnvironmentLoaded(sceneName, _sceneLoadInProgress));
    }

    IEnumerator WaitEnvironmentLoaded(string sceneName, AsyncOperation load) {
        // Polls once per frame until the load is done.
        while(!load.isDone) {
            yield return null;
        }

        // A later call started another load before this one finished: this scene is dropped and
        // that load records its own scene and runs the callback.
        if(load != _sceneLoadInProgress) {
            SceneManager.UnloadScene(SceneManager.GetSceneByName(sceneName));
            yield break;
        }

        // Records the loaded scene, snapshots its roots' active states and makes it the active
        // scene, so objects created later without a parent go into it. The callback runs last,
        // once the scene is ready.
        _sceneLoadInProgress = null;
        _environmentScene = SceneManager.GetSceneByName(sceneName);
        _environmentLoaded = true;
        StoreSceneActivation(_environmentScene);
        SceneManager.SetActiveScene(_environmentScene);
        _callback?.Invoke();
    }

    /// <summary>
    /// The snapshot is keyed by root name, so roots sharing a name share one entry: the last one
    /// read.
    /// </summary>
    void StoreSceneActivation(Scene environment) {
        _sceneActivation.Clear();
        var roots = _environmentScene.GetRootGameObjects();
        for (int i = 0; i < roots.Length; i++) {
            _sceneActivation[roots[i].name] = roots[i].activeSelf;
        }
    }

    /// <summary>
    /// The early return keeps a second hide from overwriting the snapshot with all-false states.
    /// Hiding makes the scene at index 0 active and records each root's state before deactivating
    /// it. Showing restores the recorded states and treats unrecorded roots as active.
    /// </summary>
    void ActivateEnvironment(Scene environment, bool activate) {
        if(activate == _environmentLoaded) return;
 
        if(activate) {
            SceneManager.SetActiveScene(environment);
        } else {
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
        }

        _environmentLoaded = activate;
        var roots = _environmentScene.GetRootGameObjects();

        for (int i = 0; i < roots.Length; i++) {
            if(activate) {
                if(!_sceneActivation.TryGetValue(roots[i].name, out bool activateRoot)) {
                    activateRoot = true;
                }
                roots[i].SetActive(activateRoot);
            } else {
                _sceneActivation[roots[i].name] = roots[i].activeSelf;
                roots[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns null when no prefab is set. The effect is parented to the unit so it follows it, and
    /// is then handed to the unit's AddPersistentFX.
    /// </summary>
    GameObject AddPersistentFX(UnitAvatar unit, ref FX fx) {
        if(fx.prefab == null) 
            return null;
        
        var rot = fx.worldSpace ? fx.prefab.transform.rotation : unit.transform.rotation;
        var pos = unit.transform.position;
        if(fx.onHead) {
            pos += unit.HeadOffset;
        }

        var go = Instantiate(fx.prefab, pos, rot, unit.transform);
        unit.AddPersistentFX(go);
        return go;
    }

    /// <summary>
    /// Spawns an unparented effect at a point. The prefab needs a ParticleLifetimeController in its
    /// children with a ParticleSystem on the same object; otherwise an error is logged, the
    /// instance is destroyed and null is returned.
    /// </summary>
    GameObject AddOneShotFX(Vector3 pos, GameObject fx) {
        if(fx == null)
            return null;

        var go = Instantiate(fx, pos, Quaternion.identity);
        var life = go.GetComponentInChildren<ParticleLifetimeController>();
        var particles = life != null ? life.gameObject.GetComponent<ParticleSystem>() : null;
        if ( particles == null || life == null) {
            Debug.LogError("PARTICLE " + fx.name + " DOESN'T HAVE A PARTICLELIFETIMECONTROLLER");
            Destroy(go);
            return null;
        }
        // Looping is turned off and the stop action set to Callback, so the system runs once and
        // notifies scripts on its object when it stops.
        var main = particles.main;
        main.loop = false;
        main.stopAction = ParticleSystemStopAction.Callback;

        life.SetUnit(null, go);
        return go;
    }
    
    public void AddSpawnFX(int x, int y) {
        var pos = Tile2World(x, y);
        AddOneShotFX(pos, SpawningFX);
    }

    /// <summary>
    /// Names other than the three listed spawn nothing.
    /// </summary>
    public void AddOneShotFX(string fx, int x, int y) {
        var pos = Tile2World(x, y);
        switch (fx)
        {
            case "fireball": AddOneShotFX(pos, FireballFX); break;
            case "life_steal": AddOneShotFX(pos, LifeStealFX); break;
            case "burrow": AddOneShotFX(pos, BurrowFX); break;
        }
    }

    /// <summary>
    /// Maps logic effect names to configured effects; unknown names and effects with no prefab
    /// return null. The name buff_moves selects BuffMove.
    /// </summary>
    public GameObject AddPersistentFX(UnitAvatar unit, string type) {
        switch (type) {
            case "stun": return AddPersistentFX(unit, ref Stun);
            case "buff_damage": return AddPersistentFX(unit, ref BuffDamage);
            case "buff_health": return AddPersistentFX(unit, ref BuffHealth);
            case "buff_armor": return AddPersistentFX(unit, ref BuffArmor);
            case "buff_moves": return AddPersistentFX(unit, ref BuffMove);
            case "buff_range": return AddPersistentFX(unit, ref BuffRange);
            case "mind_control": return AddPersistentFX(unit, ref MindControl);
            case "invisible": return AddPersistentFX(unit, ref Invisible);
            default: return null;
        }
    }

	/// <summary>
	/// Borrows a pool object at the tile centre raised by yOffset, tints it and appends it to the
	/// list that the matching clear method returns to the pool. Reading Renderer.material gives the
	/// object its own material instance, so each highlight keeps its own colour. Emission is set at
	/// half the colour.
	/// </summary>
	Vector3 NewHighlightInternal(GameObjectPool pool, List<GameObject> list, int x, int y, float r, float g, float b, float a, float yOffset) {
        var worldPos = Tile2World(x, y);
        worldPos.y += yOffset;

		var go = pool.Borrow(worldPos, Quaternion.identity);
		var material = go.GetComponent<Renderer>().material;
        var color = new Color(r, g, b, a);
        material.color = color;
        material.SetColor("_EmissiveColor", color*0.5f);

		list.Add(go);

        return worldPos;
    }

    /// <summary>
    /// Each listed object goes back to its pool and the list empties; the objects stay alive but
    /// inactive, ready for reuse.
    /// </summary>
    void ClearHighlightsInternal(GameObjectPool pool, List<GameObject> list) {
        for(int i = 0; i < list.Count; i++) {
			pool.Return(list[i]);
		}
		list.Clear();
    }

    public void SpawnHighlight(int x, int y, float r, float g, float b, float a) {
		NewHighlightInternal(_highlightsPool, _highlights, x, y, r, g, b, a, 0f);
    }

    public void ClearHighlights() {
        for(int i = 0; i < _highlights.Count; i++) {
            // A highlight returned mid-flash would keep its animated scale when reused, so the
            // animator is stopped and the scale reset first.
            var animator = _highlights[i].GetComponent<Animator>();
            if(animator != null) {
                animator.enabled = false;
                _highlights[i].transform.localScale = new Vector3(1f,1f,1f);
                // "Default State" contains "_NONE", and instantly deactivates the Animator component on the same frame.
                // Setting the scale manually to the default animation value
            }
		}

        ClearHighlightsInternal(_highlightsPool, _highlights);
    }

	/// <summary>
	/// Highlights store only their position, so each current highlight is matched to the requested
	/// tiles by world x and z within 0.01. Matching highlights restart the highlight_flash state
	/// from its beginning. The rest stop animating and return to unit scale, and highlights without
	/// an Animator are only rescaled.
	/// </summary>
	public void FlashHighlights(List<Tile> flashing) {
        _flashingCache.Clear();
        for(int i = 0; i < flashing.Count; i++) {
            _flashingCache.Add(Tile2World(flashing[i].x, flashing[i].y));
        }

		for(int i = 0; i < _highlights.Count; i++) {
            var pos = _highlights[i].transform.position;
            bool shouldFlash = _flashingCache.FindIndex(t => Mathf.Abs(t.x-pos.x) < 0.01f && Mathf.Abs(t.z-pos.z) < 0.01f) >= 0;
			
            var animator = _highlights[i].GetComponent<Animator>();
            if(animator != null) {
                animator.enabled = shouldFlash;
                if(shouldFlash) {
					animator.Play("highlight_flash", -1, 0);
				}
			}
            if(!shouldFlash) {
				_highlights[i].transform.localScale = new Vector3(1f,1f,1f);
			}
        }
    }

    /// <summary>
    /// strong chooses both the pool and the list, so each highlight goes back to the pool it came
    /// from.
    /// </summary>
    public void SpawnSummonHighlights(bool strong, int x, int y, float r, float g, float b, float a) {
		NewHighlightInternal(strong?_spawnHighlightsStrongPool:_spawnHighlightsPool, strong?_spawnHighlightsStrong:_spawnHighlights, x, y, r, g, b, a, 0f);
    }

    public void ClearSummonHighlights() {
		ClearHighlightsInternal(_spawnHighlightsPool, _spawnHighlights);
		ClearHighlightsInternal(_spawnHighlightsStrongPool, _spawnHighlightsStrong);
    }

    /// <summary>
    /// The new highlight is the list's last entry because NewHighlightInternal appends it. The line
    /// starts 0.3 units from the source toward the target and ends 0.6 short of the target centre,
    /// with the direction flattened to the board plane. The same tile at both ends draws no line,
    /// marking a melee attack.
    /// </summary>
    public void SpawnSmallHighlight(int x1, int y1, int x2, int y2, float r, float g, float b, float a) {
		var worldPos = NewHighlightInternal(_smallHighlightsPool, _smallHighlights, x1, y1, r, g, b, a, 0.1f);
        var worldPos2 = Tile2World(x2, y2);

        var go = _smallHighlights[_smallHighlights.Count - 1];
        var line = go.GetComponent<LineRenderer>();
		var material = line.material;
        var color = new Color(r, g, b, a);
        material.color = color;
        material.SetColor("_EmissionColor", color*0.5f);

        if(x1 == x2 && y1 == y2) { // melee highlight. no line
            line.positionCount = 0;
        } else {
            var dir = worldPos2 - worldPos;
            dir.y = 0;
            dir.Normalize();

            line.positionCount = 2;
            line.SetPosition(0, worldPos + dir * 0.3f);
            line.SetPosition(1, worldPos2 - dir * 0.6f);
        }
    }

    /// <summary>
    /// Draws a line through every path tile centre. The first point moves 0.45 tile widths toward
    /// the second tile, and the last is pulled back 0.2 tile widths from the one before. With a
    /// tile width of 2 that is 0.9 and 0.4 units. A path of zero or one tile draws no line.
    /// </summary>
    public void SpawnSmallHighlight(int x, int y, List<Tile> path, float r, float g, float b, float a) {
		var worldPos = NewHighlightInternal(_smallHighlightsPool, _smallHighlights, x, y, r, g, b, a, 0.1f);

        var go = _smallHighlights[_smallHighlights.Count - 1];
        var line = go.GetComponent<LineRenderer>();
		var material = line.material;
        var color = new Color(r, g, b, a);
        material.color = color;
        material.SetColor("_EmissionColor", color*0.5f);

        if(path.Count > 1) {
            line.positionCount = path.Count;
            for (int i = 0; i < path.Count; i++)
            {
                var point = path[i];
                var worldPoint = Tile2World(point.x, point.y);
                if(i == 0) {
                    var dir = Tile2World(path[i+1].x, path[i+1].y) - worldPoint;
                    dir.y = 0;
                    dir.Normalize();
                    worldPoint += dir * _tileWidth * 0.45f;
                } else if (i == path.Count - 1) {
                    var dir = worldPoint - Tile2World(path[i-1].x, path[i-1].y);
                    dir.y = 0;
                    dir.Normalize();
                    worldPoint -= dir * _tileWidth * 0.2f;
                }
                line.SetPosition(i, worldPoint);
            }
        } else {
            line.positionCount = 0;
        }
    }

    public void ClearSmallHighlights() {
		ClearHighlightsInternal(_smallHighlightsPool, _smallHighlights);
    }

    void DebugDrawGrid() {
    }
}

/// <summary>
/// LIFO pool of scene objects: Borrow reuses the most recently returned object, moving and
/// reactivating it, and calls the factory only when none are free. Return deactivates the object.
/// Returning the same object twice lists it twice, so it can then be handed out twice.
/// </summary>
public class GameObjectPool {
    public delegate GameObject CreateNew(Vector3 pos, Quaternion rot);

    CreateNew _create;
    List<GameObject> _unused;

    public GameObjectPool(CreateNew create, int initialCapacity) {
		_create = create;
		_unused = new List<GameObject>(initialCapacity);
	}

	public GameObject Borrow(Vector3 pos, Quaternion rot) {
		if(_unused.Count > 0) {
            var go = _unused[_unused.Count-1];
            _unused.RemoveAt(_unused.Count-1);
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.SetActive(true);
			return go;
		}
		return _create(pos, rot);
	}

	public void Return(GameObject o) {
        o.SetActive(false);
		_unused.Add(o);
    }
}

/// <summary>
/// Same scheme for UI widgets. SetParent with worldPositionStays false keeps the widget's local
/// layout values under its new parent, and Return detaches it to the scene root while it is
/// inactive.
/// </summary>
public class UIWidgetPool {
    GameObject _prefab;
    List<GameObject> _unused;

    public UIWidgetPool(GameObject prefab, int initialCapacity) {
		_prefab = prefab;
		_unused = new List<GameObject>(initialCapacity);
	}

	public GameObject Borrow(GameObject parent) {
		if(_unused.Count > 0) {
            var go = _unused[_unused.Count-1];
            _unused.RemoveAt(_unused.Count-1);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(true);
			return go;
		}
		return GameObject.Instantiate(_prefab, parent.transform);
	}

	public void Return(GameObject o) {
        o.SetActive(false);
        o.transform.SetParent(null, false);
		_unused.Add(o);
    }
}

/// <summary>
/// Pool of plain objects: the clear function, if any, runs on Return rather than on Borrow, and an
/// empty pool makes a new T.
/// </summary>
public class GeneralPool<T> where T : class, new() {
    public delegate void ClearFunc(T t);

    ClearFunc _clearFunc;
    List<T> _unused;

    public GeneralPool(ClearFunc clearFunc, int initialCapacity) {
		_clearFunc = clearFunc;
		_unused = new List<T>(initialCapacity);
	}

	public T Borrow() {
		if(_unused.Count > 0) {
            var t = _unused[_unused.Count-1];
            _unused.RemoveAt(_unused.Count-1);
			return t;
		}
		return new T();
	}

	public void Return(T t) {
        _clearFunc?.Invoke(t);
		_unused.Add(t);
    }
}
