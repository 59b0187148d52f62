/*
 * Config asset that stores four survey strings set in the inspector. Only the first of them is
 * exposed through a property.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Core.Configs
{
	[CreateAssetMenu(menuName = "Configs/CompanyWebsitesConfig", fileName = "CompanyWebsitesConfig", order = 0)]
	public class CompanyWebsitesConfig : Config
	{
		[SerializeField] private string survey;
		[SerializeField] private string chineseSurvey;
		[SerializeField] private string demoSurvey;
		[SerializeField] private string prologueSurvey;

		public string Survey => survey;
	}
}
