using System.Windows;

namespace BrariVan.Controls.Definitions
{
  /// <summary>
  /// Holds the basic and contrast color definitions as ResourceKeys to apply to the
  /// dynamically merged resource dictionary.
  /// </summary>
  public static class Line
  {
    /// <summary>
    /// Color of the ContrastStrongLineStyle.
    /// </summary>
    public static readonly ResourceKey ContrastStrongColorKey =
        new ComponentResourceKey(typeof(Line), "ContrastStrongColor");

    /// <summary>
    /// Color of the ContrastStrongForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ContrastStrongBrushKey =
        new ComponentResourceKey(typeof(Line), "ContrastStrongBrush");

    /// <summary>
    /// Color of the ContrastMediumLineStyle.
    /// </summary>
    public static readonly ResourceKey ContrastMediumColorKey =
        new ComponentResourceKey(typeof(Line), "ContrastMediumColor");

    /// <summary>
    /// Color of the ContrastMediumForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ContrastMediumBrushKey =
        new ComponentResourceKey(typeof(Line), "ContrastMediumBrush");

    /// <summary>
    /// Color of the ContrastBaseLineStyle.
    /// </summary>
    public static readonly ResourceKey ContrastBaseColorKey =
        new ComponentResourceKey(typeof(Line), "ContrastBaseColor");

    /// <summary>
    /// Color of the ContrastBaseForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ContrastBaseBrushKey =
        new ComponentResourceKey(typeof(Line), "ContrastBaseBrush");

    /// <summary>
    /// Color of the ContrastLightLineStyle.
    /// </summary>
    public static readonly ResourceKey ContrastLightColorKey =
        new ComponentResourceKey(typeof(Line), "ContrastLightColor");

    /// <summary>
    /// Color of the ContrastLightForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ContrastLightBrushKey =
        new ComponentResourceKey(typeof(Line), "ContrastLightBrush");

    /// <summary>
    /// Color of the ContrastSubtleLineStyle.
    /// </summary>
    public static readonly ResourceKey ContrastSubtleColorKey =
        new ComponentResourceKey(typeof(Line), "ContrastSubtleColor");

    /// <summary>
    /// Color of the ContrastSubtleForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ContrastSubtleBrushKey =
        new ComponentResourceKey(typeof(Line), "ContrastSubtleBrush");

    /// <summary>
    /// Color of the BasicStrongLineStyle.
    /// </summary>
    public static readonly ResourceKey BasicStrongColorKey =
        new ComponentResourceKey(typeof(Line), "BasicStrongColor");

    /// <summary>
    /// Color of the BasicStrongForegroundBrush.
    /// </summary>
    public static readonly ResourceKey BasicStrongBrushKey =
        new ComponentResourceKey(typeof(Line), "BasicStrongBrush");

    /// <summary>
    /// Color of the BasicMediumLineStyle.
    /// </summary>
    public static readonly ResourceKey BasicMediumColorKey =
        new ComponentResourceKey(typeof(Line), "BasicMediumColor");

    /// <summary>
    /// Color of the BasicMediumForegroundBrush.
    /// </summary>
    public static readonly ResourceKey BasicMediumBrushKey =
        new ComponentResourceKey(typeof(Line), "BasicMediumBrush");

    /// <summary>
    /// Color of the BasicBaseLineStyle.
    /// </summary>
    public static readonly ResourceKey BasicBaseColorKey =
        new ComponentResourceKey(typeof(Line), "BasicBaseColor");

    /// <summary>
    /// Color of the BasicBaseForegroundBrush.
    /// </summary>
    public static readonly ResourceKey BasicBaseBrushKey =
        new ComponentResourceKey(typeof(Line), "BasicBaseBrush");

    /// <summary>
    /// Color of the BasicLightLineStyle.
    /// </summary>
    public static readonly ResourceKey BasicLightColorKey =
        new ComponentResourceKey(typeof(Line), "BasicLightColor");

    /// <summary>
    /// Color of the BasicLightForegroundBrush.
    /// </summary>
    public static readonly ResourceKey BasicLightBrushKey =
        new ComponentResourceKey(typeof(Line), "BasicLightBrush");

    /// <summary>
    /// Color of the BasicSubtleLineStyle.
    /// </summary>
    public static readonly ResourceKey BasicSubtleColorKey =
        new ComponentResourceKey(typeof(Line), "BasicSubtleColor");

    /// <summary>
    /// Color of the BasicSubtleForegroundBrush.
    /// </summary>
    public static readonly ResourceKey BasicSubtleBrushKey =
        new ComponentResourceKey(typeof(Line), "BasicSubtleBrush");
  }
  /// <summary>
  /// Holds the channel color definitions as ResourceKeys to apply to the
  /// dynamically merged resource dictionary.
  /// </summary>
  public static class Links
  {
    /// <summary>
    /// Color of the ChannelAStyle.
    /// </summary>
    public static readonly ResourceKey ChannelAColorKey =
        new ComponentResourceKey(typeof(Links), "ChannelAColor");

    /// <summary>
    /// Color of the ChannelABrush.
    /// </summary>
    public static readonly ResourceKey ChannelABrushKey =
        new ComponentResourceKey(typeof(Links), "ChannelABrush");

    /// <summary>
    /// Color of the GradientChannelABrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelABrushKey =
        new ComponentResourceKey(typeof(Links), "GradientChannelABrush");

    /// <summary>
    /// Color of the ChannelBStyle.
    /// </summary>
    public static readonly ResourceKey ChannelBColorKey =
        new ComponentResourceKey(typeof(Links), "ChannelBColor");

    /// <summary>
    /// Color of the ChannelBBrush.
    /// </summary>
    public static readonly ResourceKey ChannelBBrushKey =
        new ComponentResourceKey(typeof(Links), "ChannelBBrush");

    /// <summary>
    /// Color of the GradientChannelBBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelBBrushKey =
        new ComponentResourceKey(typeof(Links), "GradientChannelBBrush");

    /// <summary>
    /// Color of the ChannelCStyle.
    /// </summary>
    public static readonly ResourceKey ChannelCColorKey =
        new ComponentResourceKey(typeof(Links), "ChannelCColor");

    /// <summary>
    /// Color of the ChannelCBrush.
    /// </summary>
    public static readonly ResourceKey ChannelCBrushKey =
        new ComponentResourceKey(typeof(Links), "ChannelCBrush");

    /// <summary>
    /// Color of the GradientChannelCBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelCBrushKey =
        new ComponentResourceKey(typeof(Links), "GradientChannelCBrush");

    /// <summary>
    /// Color of the ChannelDStyle.
    /// </summary>
    public static readonly ResourceKey ChannelDColorKey =
        new ComponentResourceKey(typeof(Links), "ChannelDColor");

    /// <summary>
    /// Color of the ChannelDBrush.
    /// </summary>
    public static readonly ResourceKey ChannelDBrushKey =
        new ComponentResourceKey(typeof(Links), "ChannelDBrush");

    /// <summary>
    /// Color of the GradientChannelDBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelDBrushKey =
        new ComponentResourceKey(typeof(Links), "GradientChannelDBrush");

    /// <summary>
    /// Color of the ChannelEStyle.
    /// </summary>
    public static readonly ResourceKey ChannelEColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelEColor");

    /// <summary>
    /// Color of the ChannelEBrush.
    /// </summary>
    public static readonly ResourceKey ChannelEBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelEBrush");

    /// <summary>
    /// Color of the GradientChannelEBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelEBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelEBrush");

    /// <summary>
    /// Color of the ChannelFStyle.
    /// </summary>
    public static readonly ResourceKey ChannelFColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelFColor");

    /// <summary>
    /// Color of the ChannelFBrush.
    /// </summary>
    public static readonly ResourceKey ChannelFBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelFBrush");

    /// <summary>
    /// Color of the GradientChannelFBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelFBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelFBrush");

    /// <summary>
    /// Color of the ChannelGStyle.
    /// </summary>
    public static readonly ResourceKey ChannelGColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelGColor");

    /// <summary>
    /// Color of the ChannelGBrush.
    /// </summary>
    public static readonly ResourceKey ChannelGBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelGBrush");

    /// <summary>
    /// Color of the GradientChannelGBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelGBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelGBrush");

    /// <summary>
    /// Color of the ChannelHStyle.
    /// </summary>
    public static readonly ResourceKey ChannelHColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelHColor");

    /// <summary>
    /// Color of the ChannelHBrush.
    /// </summary>
    public static readonly ResourceKey ChannelHBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelHBrush");

    /// <summary>
    /// Color of the GradientChannelHBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelHBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelHBrush");

    /// <summary>
    /// Color of the ChannelIStyle.
    /// </summary>
    public static readonly ResourceKey ChannelIColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelIColor");

    /// <summary>
    /// Color of the ChannelIBrush.
    /// </summary>
    public static readonly ResourceKey ChannelIBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelIBrush");

    /// <summary>
    /// Color of the GradientChannelIBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelIBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelIBrush");

    /// <summary>
    /// Color of the ChannelKStyle.
    /// </summary>
    public static readonly ResourceKey ChannelKColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelKColor");

    /// <summary>
    /// Color of the ChannelKBrush.
    /// </summary>
    public static readonly ResourceKey ChannelKBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelKBrush");

    /// <summary>
    /// Color of the GradientChannelKBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelKBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelKBrush");

    /// <summary>
    /// Color of the ChannelLStyle.
    /// </summary>
    public static readonly ResourceKey ChannelLColorKey =
      new ComponentResourceKey(typeof(Links), "ChannelLColor");

    /// <summary>
    /// Color of the ChannelLBrush.
    /// </summary>
    public static readonly ResourceKey ChannelLBrushKey =
      new ComponentResourceKey(typeof(Links), "ChannelLBrush");

    /// <summary>
    /// Color of the GradientChannelLBrush.
    /// </summary>
    public static readonly ResourceKey GradientChannelLBrushKey =
      new ComponentResourceKey(typeof(Links), "GradientChannelLBrush");
  }

  /// <summary>
  /// Holds the different status color definitions as ResourceKeys to apply to the
  /// dynamically merged resource dictionary.
  /// </summary>
  public static class Status
  {
    /// <summary>
    /// Color of the SuccessStrong State.
    /// </summary>
    public static readonly ResourceKey SuccessStrongColorKey =
        new ComponentResourceKey(typeof(Status), "SuccessStrongColor");

    /// <summary>
    /// Color of the SuccessStrongForegroundBrush.
    /// </summary>
    public static readonly ResourceKey SuccessStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "SuccessStrongBrush");

    /// <summary>
    /// Color of the GradientSuccessStrongPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessStrongPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessStrongPlainBrush");

    /// <summary>
    /// Color of the GradientSuccessStrongPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessStrongPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessStrongPlainReversedBrush");

    /// <summary>
    /// Color of the GradientSuccessStrongBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessStrongBrush");

    /// <summary>
    /// Color of the SuccessMedium State.
    /// </summary>
    public static readonly ResourceKey SuccessMediumColorKey =
        new ComponentResourceKey(typeof(Status), "SuccessMediumColor");

    /// <summary>
    /// Color of the SuccessMediumForegroundBrush.
    /// </summary>
    public static readonly ResourceKey SuccessMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "SuccessMediumBrush");

    /// <summary>
    /// Color of the GradientSuccessMediumPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessMediumPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessMediumPlainBrush");

    /// <summary>
    /// Color of the GradientSuccessMediumPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessMediumPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessMediumPlainReversedBrush");

    /// <summary>
    /// Color of the GradientSuccessMediumBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessMediumBrush");

    /// <summary>
    /// Color of the SuccessBaseStyle.
    /// </summary>
    public static readonly ResourceKey SuccessBaseColorKey =
        new ComponentResourceKey(typeof(Status), "SuccessBaseColor");

    /// <summary>
    /// Color of the SuccessBaseForegroundBrush.
    /// </summary>
    public static readonly ResourceKey SuccessBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "SuccessBaseBrush");

    /// <summary>
    /// Color of the GradientSuccessBasePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessBasePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessBasePlainBrush");

    /// <summary>
    /// Color of the GradientSuccessBasePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessBasePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessBasePlainReversedBrush");

    /// <summary>
    /// Color of the GradientSuccessBaseBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessBaseBrush");

    /// <summary>
    /// Color of the SuccessLight State.
    /// </summary>
    public static readonly ResourceKey SuccessLightColorKey =
        new ComponentResourceKey(typeof(Status), "SuccessLightColor");

    /// <summary>
    /// Color of the SuccessLightBrush.
    /// </summary>
    public static readonly ResourceKey SuccessLightBrushKey =
        new ComponentResourceKey(typeof(Status), "SuccessLightBrush");

    /// <summary>
    /// Color of the GradientSuccessLightPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessLightPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessLightPlainBrush");

    /// <summary>
    /// Color of the GradientSuccessLightPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessLightPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessLightPlainReversedBrush");

    /// <summary>
    /// Color of the SuccessSubtle State.
    /// </summary>
    public static readonly ResourceKey SuccessSubtleColorKey =
        new ComponentResourceKey(typeof(Status), "SuccessSubtleColor");

    /// <summary>
    /// Color of the SuccessSubtleForegroundBrush.
    /// </summary>
    public static readonly ResourceKey SuccessSubtleBrushKey =
        new ComponentResourceKey(typeof(Status), "SuccessSubtleBrush");

    /// <summary>
    /// Color of the GradientSuccessSubtlePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessSubtlePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessSubtlePlainBrush");

    /// <summary>
    /// Color of the GradientSuccessSubtlePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientSuccessSubtlePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientSuccessSubtlePlainReversedBrush");

    /// <summary>
    /// Color of the WarningStrong State.
    /// </summary>
    public static readonly ResourceKey WarningStrongColorKey =
        new ComponentResourceKey(typeof(Status), "WarningStrongColor");

    /// <summary>
    /// Color of the WarningStrongForegroundBrush.
    /// </summary>
    public static readonly ResourceKey WarningStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "WarningStrongBrush");

    /// <summary>
    /// Color of the GradientWarningStrongPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningStrongPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningStrongPlainBrush");

    /// <summary>
    /// Color of the GradientWarningStrongPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningStrongPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningStrongPlainReversedBrush");

    /// <summary>
    /// Color of the GradientWarningStrongBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningStrongBrush");

    /// <summary>
    /// Color of the WarningMedium State.
    /// </summary>
    public static readonly ResourceKey WarningMediumColorKey =
        new ComponentResourceKey(typeof(Status), "WarningMediumColor");

    /// <summary>
    /// Color of the WarningMediumForegroundBrush.
    /// </summary>
    public static readonly ResourceKey WarningMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "WarningMediumBrush");

    /// <summary>
    /// Color of the GradientWarningMediumPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningMediumPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningMediumPlainBrush");

    /// <summary>
    /// Color of the GradientWarningMediumPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningMediumPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningMediumPlainReversedBrush");

    /// <summary>
    /// Color of the GradientWarningMediumBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningMediumBrush");

    /// <summary>
    /// Color of the WarningBaseStyle.
    /// </summary>
    public static readonly ResourceKey WarningBaseColorKey =
        new ComponentResourceKey(typeof(Status), "WarningBaseColor");

    /// <summary>
    /// Color of the WarningBaseForegroundBrush.
    /// </summary>
    public static readonly ResourceKey WarningBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "WarningBaseBrush");

    /// <summary>
    /// Color of the GradientWarningBasePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningBasePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningBasePlainBrush");

    /// <summary>
    /// Color of the GradientWarningBasePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningBasePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningBasePlainReversedBrush");

    /// <summary>
    /// Color of the GradientWarningBaseBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningBaseBrush");

    /// <summary>
    /// Color of the WarningLight State.
    /// </summary>
    public static readonly ResourceKey WarningLightColorKey =
        new ComponentResourceKey(typeof(Status), "WarningLightColor");

    /// <summary>
    /// Color of the WarningLightBrush.
    /// </summary>
    public static readonly ResourceKey WarningLightBrushKey =
        new ComponentResourceKey(typeof(Status), "WarningLightBrush");

    /// <summary>
    /// Color of the GradientWarningLightPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningLightPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningLightPlainBrush");

    /// <summary>
    /// Color of the GradientWarningLightPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningLightPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningLightPlainReversedBrush");

    /// <summary>
    /// Color of the WarningSubtle State.
    /// </summary>
    public static readonly ResourceKey WarningSubtleColorKey =
        new ComponentResourceKey(typeof(Status), "WarningSubtleColor");

    /// <summary>
    /// Color of the WarningSubtleForegroundBrush.
    /// </summary>
    public static readonly ResourceKey WarningSubtleBrushKey =
        new ComponentResourceKey(typeof(Status), "WarningSubtleBrush");

    /// <summary>
    /// Color of the GradientWarningSubtlePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningSubtlePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningSubtlePlainBrush");

    /// <summary>
    /// Color of the GradientWarningSubtlePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientWarningSubtlePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientWarningSubtlePlainReversedBrush");

    /// <summary>
    /// Color of the ErrorStrong State.
    /// </summary>
    public static readonly ResourceKey ErrorStrongColorKey =
        new ComponentResourceKey(typeof(Status), "ErrorStrongColor");

    /// <summary>
    /// Color of the ErrorStrongForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ErrorStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "ErrorStrongBrush");

    /// <summary>
    /// Color of the GradientErrorStrongPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorStrongPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorStrongPlainBrush");

    /// <summary>
    /// Color of the GradientErrorStrongPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorStrongPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorStrongPlainReversedBrush");

    /// <summary>
    /// Color of the GradientErrorStrongBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorStrongBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorStrongBrush");

    /// <summary>
    /// Color of the ErrorMedium State.
    /// </summary>
    public static readonly ResourceKey ErrorMediumColorKey =
        new ComponentResourceKey(typeof(Status), "ErrorMediumColor");

    /// <summary>
    /// Color of the ErrorMediumForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ErrorMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "ErrorMediumBrush");

    /// <summary>
    /// Color of the GradientErrorMediumPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorMediumPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorMediumPlainBrush");

    /// <summary>
    /// Color of the GradientErrorMediumPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorMediumPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorMediumPlainReversedBrush");

    /// <summary>
    /// Color of the GradientErrorMediumBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorMediumBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorMediumBrush");

    /// <summary>
    /// Color of the ErrorBase Style.
    /// </summary>
    public static readonly ResourceKey ErrorBaseColorKey =
        new ComponentResourceKey(typeof(Status), "ErrorBaseColor");

    /// <summary>
    /// Color of the ErrorBaseForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ErrorBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "ErrorBaseBrush");

    /// <summary>
    /// Color of the GradientErrorBasePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorBasePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorBasePlainBrush");

    /// <summary>
    /// Color of the GradientErrorBasePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorBasePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorBasePlainReversedBrush");

    /// <summary>
    /// Color of the GradientErrorBaseBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorBaseBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorBaseBrush");

    /// <summary>
    /// Color of the ErrorLight State.
    /// </summary>
    public static readonly ResourceKey ErrorLightColorKey =
        new ComponentResourceKey(typeof(Status), "ErrorLightColor");

    /// <summary>
    /// Color of the ErrorLightBrush.
    /// </summary>
    public static readonly ResourceKey ErrorLightBrushKey =
        new ComponentResourceKey(typeof(Status), "ErrorLightBrush");

    /// <summary>
    /// Color of the GradientErrorLightPlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorLightPlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorLightPlainBrush");

    /// <summary>
    /// Color of the GradientErrorLightPlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorLightPlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorLightPlainReversedBrush");

    /// <summary>
    /// Color of the ErrorSubtle State.
    /// </summary>
    public static readonly ResourceKey ErrorSubtleColorKey =
        new ComponentResourceKey(typeof(Status), "ErrorSubtleColor");

    /// <summary>
    /// Color of the ErrorSubtleForegroundBrush.
    /// </summary>
    public static readonly ResourceKey ErrorSubtleBrushKey =
        new ComponentResourceKey(typeof(Status), "ErrorSubtleBrush");

    /// <summary>
    /// Color of the GradientErrorSubtlePlainBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorSubtlePlainBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorSubtlePlainBrush");

    /// <summary>
    /// Color of the GradientErrorSubtlePlainReversedBrush.
    /// </summary>
    public static readonly ResourceKey GradientErrorSubtlePlainReversedBrushKey =
        new ComponentResourceKey(typeof(Status), "GradientErrorSubtlePlainReversedBrush");

    /// <summary>
    /// Color of the OrderAccepted State.
    /// </summary>
    public static readonly ResourceKey OrderAcceptedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderAcceptedColor");

    /// <summary>
    /// Color of the OrderAcceptedBrush.
    /// </summary>
    public static readonly ResourceKey OrderAcceptedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderAcceptedBrush");

    /// <summary>
    /// Color of the OrderDBExecuted State.
    /// </summary>
    public static readonly ResourceKey OrderDBExecutedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderDBExecutedColor");

    /// <summary>
    /// Color of the OrderDBExecutedBrush.
    /// </summary>
    public static readonly ResourceKey OrderDBExecutedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderDBExecutedBrush");

    /// <summary>
    /// Color of the OrderExecuted State.
    /// </summary>
    public static readonly ResourceKey OrderExecutedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderExecutedColor");

    /// <summary>
    /// Color of the OrderExecutedBrush.
    /// </summary>
    public static readonly ResourceKey OrderExecutedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderExecutedBrush");

    /// <summary>
    /// Color of the OrderExercised State.
    /// </summary>
    public static readonly ResourceKey OrderExercisedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderExercisedColor");

    /// <summary>
    /// Color of the OrderExercisedBrush.
    /// </summary>
    public static readonly ResourceKey OrderExercisedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderExercisedBrush");

    /// <summary>
    /// Color of the OrderExpired State.
    /// </summary>
    public static readonly ResourceKey OrderExpiredColorKey =
        new ComponentResourceKey(typeof(Status), "OrderExpiredColor");

    /// <summary>
    /// Color of the OrderExpiredBrush.
    /// </summary>
    public static readonly ResourceKey OrderExpiredBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderExpiredBrush");

    /// <summary>
    /// Color of the OrderModified State.
    /// </summary>
    public static readonly ResourceKey OrderModifiedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderModifiedColor");

    /// <summary>
    /// Color of the OrderModifiedBrush.
    /// </summary>
    public static readonly ResourceKey OrderModifiedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderModifiedBrush");

    /// <summary>
    /// Color of the OrderPartial State.
    /// </summary>
    public static readonly ResourceKey OrderPartialColorKey =
        new ComponentResourceKey(typeof(Status), "OrderPartialColor");

    /// <summary>
    /// Color of the OrderPartialBrush.
    /// </summary>
    public static readonly ResourceKey OrderPartialBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderPartialBrush");

    /// <summary>
    /// Color of the OrderPending State.
    /// </summary>
    public static readonly ResourceKey OrderPendingColorKey =
        new ComponentResourceKey(typeof(Status), "OrderPendingColor");

    /// <summary>
    /// Color of the OrderPendingBrush.
    /// </summary>
    public static readonly ResourceKey OrderPendingBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderPendingBrush");

    /// <summary>
    /// Color of the OrderPendingCancel State.
    /// </summary>
    public static readonly ResourceKey OrderPendingCancelColorKey =
        new ComponentResourceKey(typeof(Status), "OrderPendingCancelColor");

    /// <summary>
    /// Color of the OrderPendingCancelBrush.
    /// </summary>
    public static readonly ResourceKey OrderPendingCancelBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderPendingCancelBrush");

    /// <summary>
    /// Color of the OrderRejected State.
    /// </summary>
    public static readonly ResourceKey OrderRejectedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderRejectedColor");

    /// <summary>
    /// Color of the OrderRejectedBrush.
    /// </summary>
    public static readonly ResourceKey OrderRejectedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderRejectedBrush");

    /// <summary>
    /// Color of the OrderRoll State.
    /// </summary>
    public static readonly ResourceKey OrderRollColorKey =
        new ComponentResourceKey(typeof(Status), "OrderRollColor");

    /// <summary>
    /// Color of the OrderRollBrush.
    /// </summary>
    public static readonly ResourceKey OrderRollBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderRollBrush");

    /// <summary>
    /// Color of the OrderUnwound State.
    /// </summary>
    public static readonly ResourceKey OrderUnwoundColorKey =
        new ComponentResourceKey(typeof(Status), "OrderUnwoundColor");

    /// <summary>
    /// Color of the OrderUnwoundBrush.
    /// </summary>
    public static readonly ResourceKey OrderUnwoundBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderUnwoundBrush");

    /// <summary>
    /// Color of the OrderLocked State.
    /// </summary>
    public static readonly ResourceKey OrderLockedColorKey =
        new ComponentResourceKey(typeof(Status), "OrderLockedColor");

    /// <summary>
    /// Color of the OrderLockedBrush.
    /// </summary>
    public static readonly ResourceKey OrderLockedBrushKey =
        new ComponentResourceKey(typeof(Status), "OrderLockedBrush");
  }
}
