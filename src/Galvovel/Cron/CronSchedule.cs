/*
 * A cron schedule; StoreServerHandler holds one for each shop.
 */
namespace Galvovel.Cron {
	public class CronSchedule {
	}
}
