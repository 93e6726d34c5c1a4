/*
 * Seeds a brand-new save with starting lives, soft coins, power-ups and unlocked first chapters,
 * then sets the age and writes the save to disk. Every call goes through the DordaTo singleton, so
 * its configuration and memory card must be ready first.
 */
namespace SaveGame 
{
    using Core.Json;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using System.Collections.Generic;

    public static class InitialDataLoader
    {
        public static void ReadInitialData()
        {
            // The sequence ends with SaveGame, so all seeded values are written in one save.
            Health();
            Currencies();
            PowerUps();
            Progression();

            // Age 99 passes the 18 threshold in SetAge, so the new profile is marked adult.
            Singleton<DordaTo>.Instance.memoryCard.user.SetAge(99);
            Singleton<DordaTo>.Instance.SaveGame();
        }

        private static void Progression()
        {
            Debug.Log(Singleton<DordaTo>.Instance.configuration.progression);

            string[] chapterArray = Singleton<DordaTo>.Instance.configuration.progression.GetFirstChapter();

            for (int i = 0; i < chapterArray.Length; i++)
            {
                // Each chapter gets a "coreMemories" entry, which is then explicitly unlocked.
                Singleton<DordaTo>.Instance.memoryCard.progression.AddProgression(chapterArray[i], "coreMemories");
                Singleton<DordaTo>.Instance.memoryCard.progression.LockProgression(chapterArray[i], "coreMemories", false);
            }
        }

        private static void Health()
        {
            Singleton<DordaTo>.Instance.healthController.FullRefill();
        }

        private static void Currencies()
        {
            Singleton<DordaTo>.Instance.paymentsManager.GiftSoftCoins(
                                                Singleton<DordaTo>.Instance.configuration.initial.SoftCoins);
        }

        private static void PowerUps()
        {
            List<InitialPowerUp> initialPowerUps = Singleton<DordaTo>.Instance.configuration.initial.GetPowerUps();
            foreach (InitialPowerUp powerUp in initialPowerUps)
            {
                // Power-ups that already exist keep their amount; only missing ones are created
                // with the configured starting amount.
                if(!Singleton<DordaTo>.Instance.itemController.ExistsPowerUp(powerUp.name))
                {
                    Singleton<DordaTo>.Instance.itemController.NewPowerUp(powerUp.name, powerUp.initialAmmount);
                }
            }
        }
    }
}
