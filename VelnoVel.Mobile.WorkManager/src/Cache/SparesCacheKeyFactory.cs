/*
 * Builds SparesCacheKey values with only one id set; the work order id arrives as an int? and is
 * widened to the key's long? field.
 */
namespace VelnoVel.Mobile.WorkManager.Cache
{
    public static class SparesCacheKeyFactory
    {
        public static SparesCacheKey CreateTaskKey(int? taskId)
        {
            return new SparesCacheKey(null, taskId);
        }

        public static SparesCacheKey CreateWorkOrderKey(int? workOrderId)
        {
            return new SparesCacheKey(workOrderId, null);
        }
    }
}
