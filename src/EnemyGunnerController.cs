using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EnemyGunnerController : MonoBehaviour
{
    [Header("Gunner Settings")]
    public EnemyGunner gunner;
    public bool stopShootingWhenPlayerIsDestroyed;
    GameObject player;
    [Header("Time Settings")]
    // How much time gunner waits before shooting
    public float delay;
    // How much time gunner shoots
    public float shootTime = 1;
    // if you want that gunner shoots 5-6 times, input 5 here.
    public int wavesNumber = -1;
    // If you want that enemies get released every 3 seconds, input 3.
    public float loopTime = 2;
    [Header("Events")]
    // Adding To Start Event
    public ExtendedEvent onStartShooting_event;

    float timer = 0;
    Tweener timerTweener;

    private void Start()
    {
        player = GameObject.Find("Aircraft");

        if (wavesNumber != 0)
        {
            if (wavesNumber == 1)
                timerTweener = DOTween.To(()=> timer, x=>timer =x, 1, loopTime).SetDelay(delay).SetEase(Ease.Linear).OnStart(() => ReleaseWave());

            else if (wavesNumber <= -1)
                timerTweener = DOTween.To(() => timer, x=>timer=x, 1, loopTime).SetDelay(delay).SetLoops(wavesNumber, LoopType.Yoyo).SetEase(Ease.Linear).OnStart(() => ReleaseWave())
                    .OnStepComplete(()=> ReleaseWave());

            else
                timerTweener = DOTween.To(() => timer, x => timer = x, 1, loopTime).SetDelay(delay).SetLoops(wavesNumber-1, LoopType.Yoyo).SetEase(Ease.Linear).OnStart(() => ReleaseWave())
                    .OnStepComplete(() => ReleaseWave());
        }

    }

    private void OnDestroy()
    {
        timerTweener.Kill();
    }

    private void Update()
    {
        if (stopShootingWhenPlayerIsDestroyed && !player && timerTweener != null)
        {
            timerTweener.Kill();
        }
    }

    ///////////////// Handling the Releasing of the Wave ///// Begin
    public void ReleaseWaveDelayed(float release_delay)
    {
        Invoke(nameof(ReleaseWave), release_delay);
    }
    public void ReleaseWave()
    {
        gunner.EnableShootAxis(shootTime, timerTweener);
        onStartShooting_event.Invoke();
    }
    public void StopShooting()
    {
        timerTweener.Kill(true);
        gunner.DisableShootAxis();
    }
    // You should only use it if you are sure that enemies became visible
    public void ReleaseWaveImmediate()
    {
        gunner.ShootBulletsImmediate();
    }
    ///////////////// Handling the Releasing of the Wave ///// End
}
