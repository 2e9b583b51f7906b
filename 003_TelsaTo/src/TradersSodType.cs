/*
 * Trader categories with fixed numeric codes. All names but Drafts are Greek, and the values are
 * not sequential.
 */
namespace TelsaTo
{
    /// <summary>
    ///   LanriVo TradersSod TraderSodCategory
    /// </summary>
    public enum TradersSodType
    {
        Πελάτες = 13,
        Προμηθευτές = 12,
        Χρεωστές = 15,
        Πιστωτές = 16,
        Επαφές = 21,
        Drafts = 22,
        Άγνωστο = 0,
        Εσωτερικό = 1
    }

}
