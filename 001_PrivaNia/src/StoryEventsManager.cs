/*
 * Sets up the story's achievement rules and turns each unlock into a notification. Start creates
 * seventeen Property objects and twenty-one Achievement objects, each achievement pairing one
 * stage property (p1 to p3) with one activity property, registers them all with AchievementManager
 * and then subscribes to OnAchievementUnlocked. When an achievement unlocks, the handler finds the
 * StoryEventData assets whose object name equals the achievement name, marks them unlocked and
 * dispatches by subtype to NotificationManager; local achievements also update the status data.
 * GetLocalAchievement maps indexes 0 to 8 onto the nine local achievement names.
 */
using PrivaNia.Achievements;
using PrivaNia.Common;
using PrivaNia.Presentation;
using UnityEngine;

namespace PrivaNia
{
	public class StoryEventsManager : SingletonMonoBehaviour<StoryEventsManager>
	{
		[Header("Input Data")] 
		[SerializeField] private StoryEventsData eventsData;

		/// <summary>
		/// The unlock handler writes local achievement unlocks into this data through Unlock.
		/// </summary>
		[Header("Input & Output Data")] 
		[SerializeField] private LocalAchievementsStatusData localAchievementsStatusData;

		public AchievementManager AchievementManager { get; } = new AchievementManager();

		/// <summary>
		/// Order matters: Start and GetLocalAchievement both index this array, with indexes 0 to 8
		/// naming three local achievements for each of the stages E1 to E3.
		/// </summary>
		private readonly string[] localAchievementsNames =
			new[] {"Local Achievement E1A", "Local Achievement E1B", "Local Achievement E1C",
			"Local Achievement E2A", "Local Achievement E2B", "Local Achievement E2C",
			"Local Achievement E3A", "Local Achievement E3B", "Local Achievement E3C"};


		/// <summary>
		/// Each Property takes a name, 0, a condition and a comparison value; a property shared by
		/// several achievements, such as a stage property, is a single instance.
		/// </summary>
		private void Start()
		{
			//Properties
			Property p1 = new Property("EnterImmersiveStageStage1",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p2 = new Property("EnterImmersiveStageStage2",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p3 = new Property("EnterImmersiveStageStage3",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p4 = new Property("TimeIdle60",
				0,
				ActivationCondition.ActiveIfGreaterThan,
				60);

			Property p5 = new Property("TimeIdle120",
				0,
				ActivationCondition.ActiveIfGreaterThan,
				120);

			Property p6 = new Property("ChangeCharacters",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p7 = new Property("ChangeObjects",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p8 = new Property("ChangeScenario",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p9 = new Property("15Words",
				0,
				ActivationCondition.ActiveIfGreaterThan,
				15);

			Property p10 = new Property("NamedScenario",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p11 = new Property("NamedAnyCharacter",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p12 = new Property("30Words",
				0,
				ActivationCondition.ActiveIfGreaterThan,
				30);

			Property p13 = new Property("CarriageReturn",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p14 = new Property("TravelAllMap",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p15 = new Property("15Words2",
				0,
				ActivationCondition.ActiveIfGreaterThan,
				15);

			Property p16 = new Property("NamedAnyObject",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);

			Property p17 = new Property("ChangeExpression",
				0,
				ActivationCondition.ActiveIfEqualsTo,
				1);


			//Achievements
			Achievement h4 = new Achievement("Help4", new[] { p1, p4 });
			Achievement h5 = new Achievement("Help5", new[] { p1, p5 });
			Achievement h6 = new Achievement("Help6", new[] { p2, p4 });
			Achievement h7 = new Achievement("Help7", new[] { p2, p5 });
			Achievement h8 = new Achievement("Help8", new[] { p3, p4 });
			Achievement h9 = new Achievement("Help9", new[] { p3, p5 });
			// Help4 to Help9 above pair each stage with more than 60 or more than 120 idle; Help10
			// to Help15 pair stage 2 or 3 with changing characters, objects or scenario.
			Achievement h10 = new Achievement("Help10", new[] { p2, p6 });
			Achievement h11 = new Achievement("Help11", new[] { p2, p7 });
			Achievement h12 = new Achievement("Help12", new[] { p2, p8 });
			Achievement h13 = new Achievement("Help13", new[] { p3, p6 });
			Achievement h14 = new Achievement("Help14", new[] { p3, p7 });
			Achievement h15 = new Achievement("Help15", new[] { p3, p8 });

			// Stage 1 pairs with p9 to p11, stage 2 with p12 to p14 and stage 3 with p15 to p17;
			// p15 is a separate property from p9, so the stage 3 word count is tracked under its
			// own name.
			Achievement l1E1 = new Achievement(localAchievementsNames[0], new[] { p1, p9 });
			Achievement l2E1 = new Achievement(localAchievementsNames[1], new[] { p1, p10 });
			Achievement l3E1 = new Achievement(localAchievementsNames[2], new[] { p1, p11 });
			Achievement l1E2 = new Achievement(localAchievementsNames[3], new[] { p2, p12 });
			Achievement l2E2 = new Achievement(localAchievementsNames[4], new[] { p2, p13 });
			Achievement l3E2 = new Achievement(localAchievementsNames[5], new[] { p2, p14 });
			Achievement l1E3 = new Achievement(localAchievementsNames[6], new[] { p3, p15 });
			Achievement l2E3 = new Achievement(localAchievementsNames[7], new[] { p3, p16 });
			Achievement l3E3 = new Achievement(localAchievementsNames[8], new[] { p3, p17 });

			// All seventeen properties and all twenty-one achievements are registered before the
			// unlock handler is attached.
			AchievementManager.AddProperties(new[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p14, p10, p11, p12, p13, p15, p16, p17 });
			AchievementManager.AddAchievements(new[] { h4, h5, h6, h7, h8, h9, h10, h11, h12, h13, h14, h15, l1E1, l2E1, l3E1, l1E2, l2E2, l3E2, l1E3, l2E3, l3E3 });

			AchievementManager.OnAchievementUnlocked += ShowAchievementUnlockedMessage;
		}

		/// <summary>
		/// Removes the same handler that Start attached to this instance's AchievementManager.
		/// </summary>
		private void OnDestroy()
		{
			AchievementManager.OnAchievementUnlocked -= ShowAchievementUnlockedMessage;
		}

		/// <summary>
		/// Matches on each asset's Unity object name, so an event asset must be named exactly like
		/// its achievement, for example Help4 or Local Achievement E1A. The loop does not stop at
		/// the first match, so every matching asset is marked and notified.
		/// </summary>
		private void ShowAchievementUnlockedMessage(string achievementName)
		{
			Debug.Log($"{achievementName} achievement unlocked");

			for (int i = 0; i < eventsData.EventsData.Length; i++)
			{
				if (eventsData.EventsData[i].name == achievementName)
				{
					eventsData.EventsData[i].unlocked = true;

					if (eventsData.EventsData[i] is HelpData)
					{
						HelpData data = (HelpData) eventsData.EventsData[i];
						
						NotificationManager.instance.AddHelpNotification(data.title, data.text, data.audio);
					}
					else if (eventsData.EventsData[i] is LocalAchievementData)
					{
						LocalAchievementData data = (LocalAchievementData) eventsData.EventsData[i];
						
						NotificationManager.instance.AddLocalAchievementNotification(data.text);

						// Flattens stage and star into one status index; if
						// LocalAchievementsPerStage is 3, stage 1 with star 2 gives 1 * 3 + 2 = 5.
						localAchievementsStatusData.data.Unlock(data.stage * StoryData.LocalAchievementsPerStage + data.starNumber);
					}
					else if (eventsData.EventsData[i] is GlobalAchievementData)
					{
						GlobalAchievementData data = (GlobalAchievementData) eventsData.EventsData[i];
						
						NotificationManager.instance.AddGlobalAchievementNotification(data.title, data.text);
					}
				}
			}
		}

		/// <summary>
		/// Returns null for any index outside 0 to 8; index 4, for example, looks up Local
		/// Achievement E2B.
		/// </summary>
		public Achievement GetLocalAchievement(int index)
		{
			Achievement achievement = null;
			
			if (index >= 0 && index < localAchievementsNames.Length)
			{
				achievement = AchievementManager.GetAchievement(localAchievementsNames[index]);
			}

			return achievement;
		}
	}
}
