/*
 * Makes a sheep alternate between walking and standing through animator triggers, and turns it by
 * random amounts about its local z axis. Start gives each sheep a random animation cycle offset
 * from 0.1 to 0.9. Its first turn comes after that many seconds and its first walk decision after
 * 1 to 9 seconds, so a flock does not move in step. Leaving any trigger collider stops all
 * coroutines, makes the sheep stand and turn 180 degrees, and restarts the walk cycle five seconds
 * later.
 */
using System.Collections;

using UnityEngine;

public class SheepBehaviour : MonoBehaviour
{
    private int canWalkHash = Animator.StringToHash("move");
    private int stopHash = Animator.StringToHash("stop");
    private int cycleOffsetHash = Animator.StringToHash("cycle_offset");
    private Animator animator;
    private AnimatorStateInfo animatorStateInfo;
    public bool canWalk;
    bool letsWalk;
    IEnumerator toWalkOrNot;

    private void Start()
    {
        animator = GetComponent<Animator>();
        var randomTime = (float)Random.Range(1, 10);
        animator.SetFloat(cycleOffsetHash, randomTime / 10f);
        StartCoroutine(Turn(randomTime / 10f, false));
        toWalkOrNot = ToWalkOrNotToWalk(randomTime);
        StartCoroutine(toWalkOrNot);
    }
    private void OnTriggerExit(Collider other)
    {
        letsWalk = false;
        animator.SetTrigger(stopHash);
        animator.ResetTrigger(canWalkHash);
        // Also ends any chain of standing turns, so only the 180 degree turn started next runs.
        StopAllCoroutines();
        StartCoroutine(Turn(0, true));
        toWalkOrNot = ToWalkOrNotToWalk(5);
        StartCoroutine(toWalkOrNot);
    }

    private void OnTriggerEnted(Collider other)
    {

    }

    private void OnTriggerStay(Collider other)
    {

    }


    IEnumerator ToWalkOrNotToWalk(float offset)
    {
        yield return new WaitForSeconds(offset);
        while (true)
        {
            var wasWalking = letsWalk;
            // When canWalk is false, letsWalk is forced to false; when it is true, letsWalk flips
            // each cycle. Example: with canWalk true and letsWalk false, the sheep starts walking
            // for 4 to 7 seconds, then stands for 12 to 23.
            letsWalk = canWalk ? !letsWalk : canWalk;
            var timeToWalkOrStop = (float)Random.Range(letsWalk ? 4 : 12, letsWalk ? 8 : 24);
            animator.ResetTrigger(letsWalk ? stopHash : canWalkHash);
            animator.SetTrigger(letsWalk ? canWalkHash : stopHash);
            // A stand that follows a stand keeps the turn chain already running, so only one chain
            // turns the sheep.
            if (letsWalk || wasWalking)
                StartCoroutine(Turn(0f, false));
            yield return new WaitForSeconds(timeToWalkOrStop);
        }
    }

    IEnumerator Turn(float delay, bool leavingPasture)
    {
        yield return new WaitForSeconds(delay);
        // The integer overload gives whole degrees from -90 to 89.
        var randRotation = (float)Random.Range(-90, 90);
        if(leavingPasture)
        {
            var leavingRot = Random.Range(0, 2);
            randRotation = leavingRot == 0 ? -180 : 180;
        }
        var progress = 0f;
        var newRot = transform.localEulerAngles;
        // Progress grows by smoothed frame time, so the turn lasts about one second and totals
        // roughly randRotation degrees.
        while (progress < 1)
        {
            progress += Time.smoothDeltaTime;
            newRot.z += Time.smoothDeltaTime * randRotation;
            transform.localEulerAngles = newRot;
            yield return null;
        }
        // While the sheep stands, each finished turn schedules another 1 to 3 seconds later, so
        // turns chain until walking starts.
        if(!letsWalk && !leavingPasture)
        {
            StartCoroutine(Turn(Random.Range(1, 4), false));
        }
    }
}
