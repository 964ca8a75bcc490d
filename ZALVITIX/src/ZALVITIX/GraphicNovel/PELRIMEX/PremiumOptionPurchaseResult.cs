/*
 * Outcome of a premium option purchase: a success flag and error message.
 */
using ZALVITIX.Core.Options;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public class PremiumOptionPurchaseResult
  {
    // 是否成功
    public bool success;

    // 错误信息
    public string errMsg;
  }
}
