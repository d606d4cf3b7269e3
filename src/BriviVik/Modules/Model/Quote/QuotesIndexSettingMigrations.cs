/*
 * Upgrades a quotes index setting's config in place from v1.0 to v2.0 and logs when that happens.
 * The result says whether a migration ran.
 */
using System.Linq;
using DalnoTia.Modules.Quote;
using TBUtils.Log;

namespace BriviVik.Modules.Model.Quote
{
	public static class QuotesIndexSettingMigrations
	{
		/// <summary>
		/// 确保指标配置文件已迁移到最新版
		/// </summary>
		/// <param name="setting"></param>
		/// <returns></returns>
		public static bool EnsureMigrate(this QuotesIndexSetting setting)
		{
			if (setting == null)
			{
				return false;
			}

			var cfg = setting.IndexConfig;

			// 变量结构修改
			bool V1ToV2()
			{
				if (cfg.Version == "v1.0")
				{ // 进行迁移
					cfg.Version = "v2.0";

					var indecies = setting.TacticIndexs;
					if (indecies == null)
					{
						// The version is already bumped here, so a setting with no tactic indexes
						// still counts as migrated.
						return true;
					}

					foreach (var index in indecies)
					{
						//VarNames -> Vars
						var vars = index.VarNames;
						if (!vars.IsNullOrEmpty())
						{
							// Each name becomes an index-line variable with a two-decimal fixed
							// format.
							index.Vars = vars
								.Select(x => new FormulaVarItem(x, tbnative.NativePlotType.INDEX_LINE, Entities.EPlotValueFormat.FIXDOT2))
								.ToList();
						}
					}
					return true;
				}

				return false;
			}

			// Checked before V1ToV2 runs, because the local function reads cfg.Version.
			if (cfg == null)
			{
				return false;
			}

			bool result = false;
			result = V1ToV2();

			if (result)
			{
				Logger.Info("指标计算：自动转换配置 v1.0 -> v2.0");
			}

			return result;
		}
	}
}
