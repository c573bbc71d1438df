/*
 * Moves a cloud sideways at a fixed speed until it passes targetDestroyX, pausing at a random
 * subset of stop positions. At each stop it finds the two adjacent soil tiles beneath it, waits
 * stopDuration, then changes their soil type according to the rain type and updates their sprites.
 * Initialize must be called to set the values and start the movement coroutine. Movement and
 * stopping share the isStopped flag and currentTargetIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudMovement : MonoBehaviour
{
    private float speed;
    /// <summary>
    /// Index of the last stop reached. The value -1 means none yet, so the first check looks at
    /// index 0.
    /// </summary>
    private int currentTargetIndex = -1;
    private float stopDuration;
    private List<float> stopTargets;
    private bool isStopped;
    private float targetDestroyX = -1f;
    private SoilType soilTypeAfterRain;
    SoilTile soilInRainL, soilInRainR;
    private int curLevel;

    public void Initialize(float moveSpeed, float stopTime, List<float> targets, float targetDestroyX, SoilType slTypeAfterRain, int curLevel)
    {
        this.curLevel = curLevel;
        speed = moveSpeed;
        stopDuration = stopTime;
        stopTargets = new List<float>(targets);

        // Each stop is kept with an independent 50% chance. Walking backwards keeps RemoveAt from
        // skipping entries.
        for (int i = stopTargets.Count-1; i >=0; i--)
        {
            if (Random.value < 0.5f) stopTargets.RemoveAt(i);
        }

        this.targetDestroyX = targetDestroyX;
        soilTypeAfterRain = slTypeAfterRain;
        if (slTypeAfterRain == SoilType.Corrupted) GetComponent<SpriteRenderer>().color = Color.green;
        // Stops are sorted in the travel direction, ascending for rightward and descending for
        // leftward, so they are met in index order.
        if (speed > 0)
        {
            stopTargets.Sort();
        }
        else
        {
            stopTargets.Sort((a, b) => b.CompareTo(a));
        }

        StartCoroutine(MoveRoutine());
    }

    private IEnumerator MoveRoutine()
    {
        while (true)
        {

            // While paused, the coroutine still yields every frame but skips movement and checks.
            if (!isStopped)
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime);

                // Destroy takes effect at the end of the frame, so the stop check below still runs
                // this frame.
                if (speed > 0 && transform.position.x >= targetDestroyX)
                {
                    Destroy(gameObject);
                }
                if(speed < 0 && transform.position.x <= targetDestroyX)
                {
                    Destroy(gameObject);
                }
                CheckTargetReached();
            }
            yield return null;
        }
    }

    private void CheckTargetReached()
    {
        float currentX = transform.position.x;
        int nextIndex = currentTargetIndex + 1;

        // Only the next stop is tested. Once it is passed, the cloud snaps to it and the index
        // advances, so each stop triggers once.
        if (nextIndex < stopTargets.Count)
        {
            float targetX = stopTargets[nextIndex];
            bool targetReached = false;

            if (speed > 0)
            {
                if (currentX >= targetX)
                {
                    targetReached = true;
                }
            }
            else
            {
                if (currentX <= targetX)
                {
                    targetReached = true;
                }
            }

            if (targetReached)
            {
                Vector3 pos = transform.position;
                // Snapping to the exact stored value lets soilTileXY match its exact x cases.
                pos.x = targetX;
                transform.position = pos;
                soilInRainL = BattleManager.Instance.gridSystem.GetSoilTile(soilTileXY(pos));
                soilInRainR = BattleManager.Instance.gridSystem.GetSoilTile(soilTileXY(pos, true));
                currentTargetIndex = nextIndex;
                StartCoroutine(StopAtTarget());
            }
        }
    }

    private Vector2Int soilTileXY(Vector3 pos, bool right = false)
    {
        // Maps exact positions to a grid cell: x picks the left column of a pair, y picks the row,
        // and the level shifts both into smaller grids. Unmatched values stay 0, and levels 4 and
        // up get no shift. Example: x 0.6 and y 0.6 on level 2 give (4 - 2, 2) = (2, 2), and the
        // right tile is (3, 2).
        Vector2Int Result = new Vector2Int(0, 0);
        switch(pos.x)
        {
            case -3.6f: Result.x = 0; break;
            case -1.8f: Result.x = 2; break;
            case 0f:    Result.x = 4; break;
            case 1.8f:  Result.x = 6; break;
            case 3.6f:  Result.x = 8; break;
            case -2.4f: Result.x = 0; break;
            case -.6f:  Result.x = 2; break;
            case 0.6f:  Result.x = 4; break;
            case 2.4f:  Result.x = 6; break;
        }
        switch(pos.y)
        {
            case -1f: Result.y = 0; break;
            case -.2f:Result.y = 1; break;
            case 0.6f:Result.y = 2; break;
            case 1.4f:Result.y = 3; break;
        }
            switch (curLevel)
            {
                case 0: Result.x = Result.x - 4; Result.y = Result.y - 1; break;
                case 1: Result.x = Result.x - 4; break;
                case 2: Result.x = Result.x - 2; break;
                case 3: Result.x = Result.x - 2; break;

            }
        if (right) Result.x += 1;
        
        return Result;
    }

    private IEnumerator StopAtTarget()
    {
        // The flag freezes MoveRoutine. Both tiles change only after the full wait, and then
        // movement resumes.
        isStopped = true;
        yield return new WaitForSeconds(stopDuration);
        soilInRainL.soilType = ChangeSoilType(soilInRainL.soilType);
        soilInRainL.ChangeSoilSprite(soilInRainL.soilType);
        soilInRainR.soilType = ChangeSoilType(soilInRainR.soilType); 
        soilInRainR.ChangeSoilSprite(soilInRainR.soilType);
        isStopped = false;
    }

    SoilType ChangeSoilType(SoilType soilInRain)
    {
        // Wet rain moves soil one step: Arid becomes Normal, Normal becomes Wet and Wet becomes
        // In_the_weeds, while weeds, Rocky and Corrupted stay as they are. Corrupted rain corrupts
        // any tile, and any other rain type makes the tile Wet.
        switch (soilTypeAfterRain)
        {
            case SoilType.Wet:
                if (soilInRain == SoilType.Wet) return SoilType.In_the_weeds;
                if (soilInRain == SoilType.Normal) return SoilType.Wet;
                if (soilInRain == SoilType.Arid) return SoilType.Normal;
                if (soilInRain == SoilType.In_the_weeds) return SoilType.In_the_weeds;
                if (soilInRain == SoilType.Rocky) return SoilType.Rocky;
                if (soilInRain == SoilType.Corrupted) return SoilType.Corrupted;
                break;
            case SoilType.Corrupted:
                return SoilType.Corrupted;
        }
        return SoilType.Wet;
    }

    private void OnDrawGizmosSelected()
    {
        if (stopTargets != null)
        {
            Gizmos.color = Color.yellow;
            foreach (float targetX in stopTargets)
            {
                // When the cloud is selected in the editor, this shows the remaining stops at its
                // current height.
                Gizmos.DrawWireSphere(new Vector3(targetX, transform.position.y, 0), 0.5f);
            }
        }
    }
}
