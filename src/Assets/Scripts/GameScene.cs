/*
 * Drives the road for a running game. InitScene builds the pools of road segments, NPC cars and
 * items on its first call, then places two road segments. After that, UpdateGround swaps in a new
 * segment each time the camera passes the older one. GenerateAllItems spawns coins or other items
 * on a random timer, 500 units ahead of the camera, into list_items; UpdateItems ticks that list,
 * and Item removes itself from it when collected. Segment choice and placement state is static, so
 * it carries over between instances, and DestroyGameScene returns segments and items to their
 * pools and restarts the item timer for the next run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Utils;

public class GameScene : MonoBehaviour {
    private static GameScene _instance = null;
    /// <summary>
    /// Falls back to a scene search when Start has not run yet or OnDestroy has cleared the
    /// instance; Item.Update reaches list_items through this property.
    /// </summary>
    public static GameScene Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(GameScene)) as GameScene;
            }
            return _instance;
        }
    }

    public SceneObject[] scenes;
    /// <summary>
    /// Live items in spawn order. Item.Update removes an item from here when it is collected, so
    /// any loop that ticks items must tolerate removal.
    /// </summary>
    public readonly List<Item> list_items = new List<Item>();
    
    /// <summary>
    /// Guards the one-time pool setup in InitScene; later calls only reset segment positions.
    /// </summary>
    private bool isFirstLoad = true;                        //标志是否初次加载地面

    /// <summary>
    /// Time.time of the last spawn; a new spawn happens once more than nextGenItemTime seconds have
    /// passed since it.
    /// </summary>
    private float lastGenItemTime;
    private float nextGenItemTime;

    /// <summary>
    /// Gap in z between coin rows.
    /// </summary>
    private const int CoinOffset = 20;                      //金币间的间距

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so a coin run has 5 to 10 rows.
    /// </summary>
    private const int MaxCoinNum = 11;                      //场景中最多出现的金币
    private const int MinCoinNum = 5;                       //场景中最少出现的金币

    #region 获取场景
    /// <summary>
    /// The segment index being repeated (fetched from pool key 400 + sceneIdx), and sceneLoop is
    /// how many more fetches reuse it before a new index is drawn.
    /// </summary>
    private static int sceneIdx;
    private static int sceneLoop;

    /// <summary>
    /// The newest placed segment and the one before it. The next segment is placed after
    /// activeScene, and lastScene goes back to the pool when the next one is fetched.
    /// </summary>
    private static SceneObject activeScene;
    private static SceneObject lastScene;
    private static float cameraStartZ;     //摄像机走到该点时重建这一段地面
    private static Transform MainCameraTrans;
    #endregion

    private void Start(){
        _instance = this;
    }

    private void OnDestroy(){
        _instance = null;
    }

    /// <summary>
    /// 场景初始化，只用在游戏开始时加载一次
    /// </summary>
    public void InitScene() {

        // Pools are filled only once. SceneObject.Init records each segment's start position,
        // which Reset then restores on every call.
        if (isFirstLoad) {
            isFirstLoad = false;

            foreach (SceneObject so in scenes) {
                so.Init();
            }

            NpcCar.Init();
            Item.Init();
        }
        foreach (SceneObject so in scenes) {
            so.Reset();
        }
        // After these two GetScene calls, lastScene holds the first segment and activeScene the
        // one placed right after it, so both are set for UpdateGround.
        MainCameraTrans = Camera.main.transform;
        GetScene();
        GetScene();
    }
    /// <summary>
    /// 更新物品
    /// </summary>
    public void UpdateItems() {
        Item item = null;
        // Iterates backward because Item.Update can remove the current item from list_items, which
        // would skip elements in a forward loop.
        for (int i = list_items.Count - 1; i >= 0; --i) {
            item = list_items[i];
            if (item != null) {
                item.Update();
            }
        }
    }
    /// <summary>
    /// 清楚列表中每个物体的碰撞器
    /// </summary>
    public void RemoveItemCollider() {
        foreach (Item item in list_items) {
            item.RemoveItemCollider();
        }
    }
    /// <summary>
    /// 在某个位置生成一个物品
    /// </summary>
    /// <param name="type">物品类型</param>
    /// <param name="pos">物品位置</param>
    private void GenerateItems(int type, Vector3 pos) {
        // CreateInstance returns null when that item pool is empty, and then nothing is added.
        Item item = Item.CreateInstance(type, pos);
        if (item != null) {
            list_items.Add(item);
        }
    }
    /// <summary>
    /// 生成金币
    /// </summary>
    /// <param name="pos"></param>
    private void GenerateCoins(Vector3 pos) {
        int count = UnityEngine.Random.Range(MinCoinNum, MaxCoinNum);
        // r picks the coin pattern: up to 0.3 gives one column in lane 1, up to 0.6 gives two
        // columns in lanes 0 and 2, and anything higher fills all three lanes.
        float r = UnityEngine.Random.Range(0f, 1f);

        if (r <= 0.3f) {
            // z is advanced before each row, so the first row is 20 past pos.z. With count 5, rows
            // sit at +20, +40, ..., +100, and the three-lane pattern makes 15 coins.
            while (count-- > 0) {
                pos.z += CoinOffset;
                pos.x = Global.RANDOM_OBJ_POSX[1];
                GenerateItems(0, pos);
            }
        }
        else if (r <= 0.6f) {
            while (count-- > 0) {
                pos.z += CoinOffset;
                pos.x = Global.RANDOM_OBJ_POSX[0];
                GenerateItems(0, pos);
                pos.x = Global.RANDOM_OBJ_POSX[2];
                GenerateItems(0, pos);
            }
        }
        else {
            while (count-- > 0) {
                pos.z += CoinOffset;
                pos.x = Global.RANDOM_OBJ_POSX[0];
                GenerateItems(0, pos);
                pos.x = Global.RANDOM_OBJ_POSX[1];
                GenerateItems(0, pos);
                pos.x = Global.RANDOM_OBJ_POSX[2];
                GenerateItems(0, pos);
            }
        }
    }
    /// <summary>
    /// 获取某一类型的物品
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public List<Item> GetItem(int _type) {
        // Returns a new list on each call holding the items whose Type equals _type; the list is
        // empty when none match.
        List<Item> list = new List<Item>();
        for (int i = 0; i < list_items.Count; i++) {
            if (list_items[i].Type == _type) {
                list.Add(list_items[i]);
            }
        }
        return list;
    }
    /// <summary>
    /// 生成所有物品
    /// </summary>
    public void GenerateAllItems() {
        // Spawns at most one item or coin run per interval, and each interval is drawn from the
        // GENERATE_ITEM_TIMESTEP range.
        if (Time.time - lastGenItemTime > nextGenItemTime) {
            nextGenItemTime = UnityEngine.Random.Range(Global.GENERATE_ITEM_TIMESTEP[0], Global.GENERATE_ITEM_TIMESTEP[1]);
            lastGenItemTime = Time.time;

            //计算要生成的物品的编号
            float r = UnityEngine.Random.Range(0f, 1f);
            int idx = 0;
            // idx becomes the first index whose GENERATE_ITEM_RATE entry is at least r. Index 0
            // means a coin run; any other index is passed on as the item type.
            for (idx = 0; idx < Global.GENERATE_ITEM_RATE.Length; ++idx) {
                if (r <= Global.GENERATE_ITEM_RATE[idx]) {
                    break;
                }
            }
            //计算要生成的物品的在哪个位置
            r = UnityEngine.Random.Range(0f, 1f);
            Vector3 pos = Vector3.zero;
            // The lane uses the same 0.3 and 0.6 split as the coin patterns, and the spawn point
            // is 500 units ahead of the camera at y 0; Item replaces the y with its recorded
            // height.
            if (r <= 0.3f) {
                pos = new Vector3(Global.RANDOM_OBJ_POSX[0], 0, MainCameraTrans.position.z + 500f);
            }
            else if (r <= 0.6f) {
                pos = new Vector3(Global.RANDOM_OBJ_POSX[1], 0, MainCameraTrans.position.z + 500f);
            }
            else {
                pos = new Vector3(Global.RANDOM_OBJ_POSX[2], 0, MainCameraTrans.position.z + 500f);
            }
            if (idx == 0) {
                GenerateCoins(pos);
            }
            else {
                GenerateItems(idx, pos);
            }
        }
    }

    /// <summary>
    /// Loads a prefab by resource path and instantiates a copy. It logs an error and returns null
    /// when the load or the cast to GameObject fails.
    /// </summary>
    public static GameObject LoadGameObject(string _name) {
        UnityEngine.Object res = Resources.Load(_name);
        GameObject objCache = res == null ? null : UnityEngine.Object.Instantiate(res) as GameObject;
        if (objCache == null) {
            Debug.LogError("The gameObject " + _name + " doesn't exist in the Resource fold, please check the resource.");
        }
        return objCache;
    }

    #region 地面管理

    /// <summary>
    /// 获取新场景
    /// </summary>
    private void GetScene() {
        // Keeps the same segment index while sceneLoop counts down. When the count reaches 0, a
        // new run length of 2 to 7 and a new index are drawn.
        if (sceneLoop > 0 && sceneIdx >= 0 && sceneIdx < Global.MAX_SCENE_NUM) {
            sceneLoop --;
        }
        else {
            sceneLoop = UnityEngine.Random.Range(2, 8);
            sceneIdx = UnityEngine.Random.Range(0, Global.MAX_SCENE_NUM);
        }

        // The segment two behind goes back to the pool before the fetch, so it can be reused for
        // this placement.
        if (lastScene != null) {
            lastScene.Dispose();
        }

        SceneObject curScene = SafeObjPool<SceneObject>.Get(400 + sceneIdx);
        GameObject go = curScene.gameObject;
        Transform trans = go.transform;
        Vector3 pos = trans.position;

        // Places the new segment end to end with the active one, overlapping by 2: with both
        // widths 100 and the active one at z 0, the new one goes to z 98. When there is no active
        // segment, the pooled position restored by Reset is kept.
        if (activeScene != null) {
            trans.position = new Vector3(pos.x, pos.y, activeScene.transform.position.z + (activeScene.Width + curScene.Width) * 0.5f - 2f);
        }

        trans.parent = this.transform;
        go.SetActiveRecursively(true);

        lastScene = activeScene;
        activeScene = curScene;

        cameraStartZ = MainCameraTrans.position.z;
    }

    /// <summary>
    /// 当摄像机走到某个位置，更新地图材质
    /// </summary>
    public void UpdateGround() {
        // Fetches a new segment once the camera has passed lastScene's z by that segment's width
        // plus the camera's starting z. lastScene must already be set by InitScene.
        if (MainCameraTrans.position.z - lastScene.transform.position.z >= lastScene.Width + Game.camera_initialPos.z) {
            GetScene();
        }
    }
    /// <summary>
    /// 清除道路上的物品
    /// </summary>
    public void ClearRoadItem() {
        for (int i = 0; i < list_items.Count; i++) {
            Item _item = list_items[i];

            // RemoveItemCollider may have destroyed the collider, so it is added back before the
            // object returns to the pool.
            BoxCollider _coll = _item.GetComponent<BoxCollider>();
            if (_coll == null) {
                _item.AddComponent<BoxCollider>();
            }
            // Restores the per-type start position recorded by Item; deactivating through the Item
            // also pushes the object back to pool 300 + Type.
            list_items[i].transform.position = list_items[i].ItemInitPosition;
            _item.SetActiveRecursively(false, true);

        }
        list_items.Clear();


        // NPC cars that crashed were given a Rigidbody; removing it and resetting the rotation
        // readies the pooled cars for reuse.
        for (int i = 0; i < Global.NPC_CAR_NAME.Length; ++i) {
            foreach (GameObject _go in SafeObjPool<GameObject>.GetPool(200 + i)) {
                Rigidbody _rb = _go.GetComponent<Rigidbody>();
                if (_rb != null) {
                    Destroy(_rb);
                    _go.transform.eulerAngles = new Vector3(270, 90, 0);
                }

            }
        }

        // Pooled item objects also get their collider back and are deactivated.
        for (int i = 0; i < Global.ITEM_NAME.Length; ++i) {
            foreach (GameObject _go in SafeObjPool<GameObject>.GetPool(300 + i)) {
                BoxCollider _coll = _go.GetComponent<BoxCollider>();
                if (_coll == null) {
                    _go.AddComponent<BoxCollider>();
                }
                _go.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// 清除当前地面
    /// </summary>
    private void ClearGround(){
        // Disposes every segment that GetScene parented under this object, returning each one to
        // its pool.
        SceneObject[] sceneObjs = base.GetComponentsInChildren<SceneObject>();
        foreach(SceneObject so in sceneObjs){
            so.Dispose();
        }
        activeScene = null;
    }
    /// <summary>
    /// 销毁该场景
    /// </summary>
    public void DestroyGameScene(){
        // Restarting the spawn timer makes the next run wait out an interval before its first item
        // appears.
        lastGenItemTime = Time.time;
        ClearGround();
        ClearRoadItem();
    }
    #endregion
}
