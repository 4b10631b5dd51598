/*
 * Posts GameSetting.Num_Levels as the score to the Graph path me/scores and logs the answer's
 * error, or its raw text when none.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace GS
{
    public class FBManager : MonoBehaviour
    {
        public void PostScore()
        {
            Dictionary<string, string> scoreData = new Dictionary<string, string>();
            scoreData["score"] = GameSetting.Num_Levels.ToString();
            FB.API("me/scores", HttpMethod.POST, result =>
            {
                Debug.Log("PostScore: " + (result.Error ?? result.RawResult));
            }, scoreData);
        }
    }
}
