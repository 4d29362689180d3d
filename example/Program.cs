// The start: plays the engine's part. It builds the ship in code, as the level's scene would,
// then runs it for the seconds given as the first argument with scripted input, printing what
// Debug.Log prints and one line a second of game state.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 4f;

        GameObject aircraft = new GameObject("Aircraft");
        aircraft.SetActive(false);
        aircraft.AddComponent<Rigidbody2D>().gravityScale = 0f;
        aircraft.AddComponent<CircleCollider2D>();
        aircraft.AddComponent<MovementModule>();
        aircraft.SetActive(true);

        for (int second = 1; second <= Math.Ceiling(seconds); second++)
        {
            // The stick is held right for the first half of the run, then left.
            Host.SetAxis("Horizontal", second <= Math.Ceiling(seconds / 2) ? 1f : -1f);
            Host.Run(Math.Min(1f, seconds - (second - 1)));
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:F0}s ship at {1}", Time.time, aircraft.transform.position));
        }
        Host.Quit();
        return 0;
    }
}
