/*
 * Defines a serializable pair of a currency code and an integer amount.
 */
namespace ZALVITIX.GraphicNovelClient.Data {
    [System.Serializable]
    public struct IngameCurrency {
    	public string Code;
        public int Amount;
    }
}
