/*
 * Wraps I2 Localization lookups: each property returns the translation of one fixed term key
 * through Get. Get passes the key to LocalizationManager.GetTranslation on every read, so results
 * follow whichever language is active at the time. Flower names use a key built from the flower's
 * id.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Assets.Scripts.Data;

namespace Assets.Scripts
{
    public static class Loc
    {
        public static string Level
        {
            get { return Get("lblLevel"); }
        }

        public static string Won
        {
            get { return Get("level_screen_won"); }
        }

        public static string Lost
        {
            get { return Get("level_screen_lost"); }
        }

        public static string EmailSubject
        {
            get { return Get("customer_service_email_subject"); }
        }

        public static string EmailBody
        {
            get { return Get("customer_service_email_text"); }
        }

        public static string GotNewFlower
        {
            get { return Get("lblGotNewFlower"); }
        }
        
        public static string InARow
        {
            get { return Get("lblInARow"); }
        }
        
        public static string RemoveAds
        {
            get { return Get("NewGame_Btn_text_remove_ads"); }
        }
        
        public static string TryAgain
        {
            get { return Get("NewGame_Btn_text_try_again"); }
        }
        
        public static string ReplayLevel
        {
            get { return Get("NewGame_Btn_text_replay_level"); }
        }
        
        public static string NextLevel
        {
            get { return Get("NewGame_Btn_text_next_level"); }
        }

        public static string TutorialWelcome
        {
            get { return Get("Welcome_message"); }
        }
        
        /// <summary>
        /// Single path every property and GetFlowerName take to the localization manager.
        /// </summary>
        public static string Get(string term)
        {
            return I2.Loc.LocalizationManager.GetTranslation(term);
        }

        /// <summary>
        /// The term is "flowerName" followed by the flower's Id, e.g. an Id of 12 looks up
        /// "flowerName12".
        /// </summary>
        public static string GetFlowerName(Flower flower)
        {
            return Get("flowerName" + flower.Id);
        }
    }
}
