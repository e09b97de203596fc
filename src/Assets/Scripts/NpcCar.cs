/*
 * Pooled traffic cars. Init preloads two inactive copies of each prefab in NPC_CAR_NAME under pool
 * key 200 plus the type. GenerateNpcCars takes one car at most once a second, while the active car
 * count allows, and places it ahead of the player; deactivation hands the object back to the pool.
 */
using System;
using UnityEngine;
using IceEngine.Utils;
using IceEngine.Interfaces;
using IceEngine.Patterns;


/// <summary>
/// 电脑控制的车
/// </summary>
public class NpcCar : Car
{
    #region 构造函数
    private NpcCar(int type,Transform trans):base(type, trans){
    }
    #endregion
    private static float _lastGenerateTime = 0;
    #region 静态变量
    public override void SetActiveRecursively(bool value, bool recursively = true)
    {
        if (transform)
        {
            base.SetActiveRecursively(value, true);
            if (!value)
            {
                // Returning the object on deactivation is what lets CreateInstance reuse it.
                SafeObjPool<GameObject>.Add(200 + Type, transform.gameObject);
            }
        }
    }
    #endregion
    #region 静态方法
    private static NpcCar CreateInstance(int type)
    {
        GameObject go = SafeObjPool<GameObject>.Get(200 + type);
        if (go == null)
        {
            return null;
        }
        return new NpcCar(type,go.transform);
    }
    #endregion

    #region 外部调用的静态方法

    public static void Init(){
        string[] car_name = Global.NPC_CAR_NAME;
        const int count = 2;
        for (int i = 0; i < car_name.Length; i++) {
            
            int type = 200 + i;

            SafeObjPool<GameObject>.Init(type, count, true);
            for (int j = 0; j < count; ++j) {
                GameObject go = GameScene.LoadGameObject(car_name[i]);
                go.SetActiveRecursively(false);
                SafeObjPool<GameObject>.Add(type, go);
            }
        }
    }

    public static void GenerateNpcCars()
    {
        // Skips when less than a second has passed or when more than maxNpcCarNum cars are active.
        if (Time.time - _lastGenerateTime < 1f || Car.activeCars.Count > Global.maxNpcCarNum)
        {
            return;
        }
        NpcCar car = CreateInstance(UnityEngine.Random.Range(0, Global.NPC_CAR_TYPE));
        if (car==null)
        {
            return;
        }
        car.Speed = UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]);
        // The lane is a random entry of RANDOM_OBJ_POSX, the height comes from originPosY by
        // object name, and z is 400 past the player plus a random NPC_CAR_SPACE gap.
        car.SetX(Global.RANDOM_OBJ_POSX[UnityEngine.Random.Range(0, Global.RANDOM_OBJ_POSX.Length)],false);

        car.SetY(originPosY[car.transform.name],false);

        float nowZ = Game.mycar_transform.position.z + 400f;
        car.SetZ(nowZ + UnityEngine.Random.Range(Global.NPC_CAR_SPACE[0], Global.NPC_CAR_SPACE[1]),false);

        // Only set after a successful spawn, so an empty pool is retried on the next call.
        _lastGenerateTime = Time.time;
    }
    #endregion
}
