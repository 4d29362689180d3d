/*
 * Forwards a method name through Unity's SendMessage to the AchievementsManager found by name at
 * Start; calls before Start, or with no such object in the scene, do nothing.
 */
using UnityEngine;

public class AchievementTriggerer : MonoBehaviour {

    GameObject achievementsManager_GO;
    AchievementsManager achievementsManager;

    private void Start() {

        achievementsManager_GO = GameObject.Find("AchievementsManager");

        if(achievementsManager_GO) {
            achievementsManager = achievementsManager_GO.GetComponent<AchievementsManager>();
        }
    }

    public void SendMessageToManager(string messageToSend) {
        if (achievementsManager) {
            achievementsManager.SendMessage(messageToSend);
        }
    }
}
