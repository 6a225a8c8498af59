/*
 * Component holding cron objects, cron schedules and trigger flags for the thrift shop and the
 * weekly shop, with public entry points for generating and uploading shops.
 */
using Galvovel;
using UnityEngine;
using Galvovel.Cron;

public class StoreServerHandler : MonoBehaviour
{
    CronObject m_cronThriftShopObject;
    CronObject m_cronWeeklyShopObject;

    CronSchedule m_cronThriftSchedule;
    CronSchedule m_cronWeeklySchedule;

    bool thriftCronEventTrigger = false;
    bool weeklyCronEventTrigger = false;

    public void GenerateThriftShop()
    {

    }

    public void UploadFeaturedShop()
    {

    }
}
