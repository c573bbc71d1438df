/*
 * Spawns clouds that drift across the camera view, pause at stop points and carry a soil moisture
 * type. Initialize sets the level; Start uses it to pick the cloud limit and the stop and spawn
 * positions, then starts a loop. Every spawnInterval seconds the loop drops destroyed clouds from
 * its list and adds at most one new cloud while fewer than cloudCount are alive. Each cloud starts
 * off-screen on a random side, at a random Y from spawnTargetsY. Its CloudMovement gets the speed,
 * stops, exit X and moisture type, all signed by that side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudSpawner : MonoBehaviour
{
    [Header("Настройки облака")]
    [SerializeField] GameObject cloudPrefab;

    [SerializeField] private float cloudSpeed = 2f;
    [SerializeField] private float stopDuration = 3f;
    /// <summary>
    /// Set by Initialize, which has to run before Start for the switch there to use it.
    /// </summary>
    [SerializeField] private int curLevel;

    [Header("Точки остановки")]
    [SerializeField] private List<float> stopTargets;
    [Header("Точки появления по Y")]
    [SerializeField] private List<float> spawnTargetsY;
    [Header("Настройки появления")]
    [SerializeField] private float spawnInterval = 5f;
    [SerializeField] private float spawnDistance = 10f;
    [SerializeField] private float destroyTargetX = 12f;

    private Camera mainCamera;
    private int cloudCount = 1;
    private List<GameObject> clouds = new List<GameObject>();

    public static BattleManager Instance { get; private set; }
    void Start()
    {
        mainCamera = Camera.main;

        // Levels 0 to 5 replace the serialized stop and spawn lists. Any other level keeps the
        // Inspector lists and a cloudCount of 1.
        switch (curLevel)
        {
            case 0:
                cloudCount = 1;
                stopTargets = new List<float>() { 0f };
                spawnTargetsY = new List<float>() { -0.2f, 0.6f};
                break;

            case 1:
                cloudCount = 2;
                stopTargets = new List<float>() { 0f };
                spawnTargetsY = new List<float>() { -1f, -0.2f, 0.6f, 1.4f };
                break;

            case 2:
                cloudCount = 3;
                stopTargets = new List<float>() { -0.6f, 0.6f };
                spawnTargetsY = new List<float>() { -1f, -0.2f, 0.6f, 1.4f };
                break;

            case 3:
                cloudCount = 4;
                stopTargets = new List<float>() { -1.8f, 0f, 1.8f };
                spawnTargetsY = new List<float>() { -1f, -0.2f, 0.6f, 1.4f };
                break;

            case 4:
                cloudCount = 5;
                stopTargets = new List<float>() { -2.4f, -0.6f, 0.6f, 2.4f };
                spawnTargetsY = new List<float>() { -1f, -0.2f, 0.6f, 1.4f };
                break;

            case 5:
                cloudCount = 8;
                stopTargets = new List<float>() { -3.6f, -1.8f, 0f, 1.8f, 3.6f };
                spawnTargetsY = new List<float>() { -1f, -0.2f, 0.6f, 1.4f };
                break;
        }
        StartCoroutine(SpawnCloudsRoutine());
    }

    IEnumerator SpawnCloudsRoutine()
    {
        while (true)
        {
            // Walks backwards so RemoveAt does not skip the next entry. A cloud destroyed
            // elsewhere compares equal to null here, so the list only counts live clouds.
            for (int i = clouds.Count - 1; i >= 0; i--)
            {
                if (clouds[i] == null)
                    clouds.RemoveAt(i);
            }

            // Adds at most one cloud per tick. On level 5 (8 clouds, interval 5) the first cloud
            // appears at once and the eighth no earlier than 35 seconds later.
            if (clouds.Count < cloudCount)
            {
                SpawnCloud();
            }

            yield return new WaitForSeconds(spawnInterval);
        }
    }

    void SpawnCloud()
    {
        float spawnX;
        float directionMultiplier;

        // The side decides the direction. With the camera at x 0 and spawnDistance 10, a left
        // spawn is at -10 and moves with +cloudSpeed. A right spawn is at +10 and moves with
        // -cloudSpeed.
        if (Random.value > 0.5f)
        {
            spawnX = mainCamera.transform.position.x - spawnDistance;
            directionMultiplier = 1f;
        }
        else
        {
            spawnX = mainCamera.transform.position.x + spawnDistance;
            directionMultiplier = -1f;
        }

        // Random.Range with int bounds excludes the upper bound, so every index of spawnTargetsY
        // can be chosen.
        int randomYIndex = Random.Range(0, spawnTargetsY.Count);
        float spawnY = spawnTargetsY[randomYIndex];

        Vector3 spawnPos = new Vector3(spawnX, spawnY, 0);

        GameObject cloud = Instantiate(cloudPrefab, spawnPos, Quaternion.identity);
        clouds.Add(cloud);

        // Adds the mover component only if the prefab lacks one.
        CloudMovement movement = cloud.GetComponent<CloudMovement>();
        if (movement == null)
        {
            movement = cloud.AddComponent<CloudMovement>();
        }
        SoilType moistureType = SoilType.Normal;

        // Corrupted clouds appear only once the battle state has opened that soil type, and then
        // with a 20% chance.
        if (BattleManager.Instance.State.SoilTypeCorruptedIsOpen)
        {
            if (Random.value < 0.2f)
            {
                moistureType = SoilType.Corrupted;
            }
        }
        // Every cloud that is not Corrupted ends up Wet, so Normal is never passed on.
        if (moistureType == SoilType.Normal)
            moistureType = SoilType.Wet;
        
        // The exit X takes the same sign as the speed. With destroyTargetX 12, a cloud moving
        // right gets +12 and one moving left gets -12.
        movement.Initialize(cloudSpeed * directionMultiplier, stopDuration, stopTargets, destroyTargetX * directionMultiplier, moistureType, curLevel);
    }

    public void Initialize(int level)
    {
        curLevel = level;
    }
}
