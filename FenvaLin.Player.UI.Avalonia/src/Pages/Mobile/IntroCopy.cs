using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

/// <summary>
/// 인트로 슬라이드(2번째) 본문의 빌더입니다. 패널 호스트는 런타임에
/// <c>PlayerConfig.PanelHost</c>에서 채워지므로, 정적 레이아웃이 아닌 이 유틸로 본문을 만듭니다.
/// </summary>
internal static class IntroCopy
{
    /// <summary>
    /// 본문 템플릿(<c>Intro.Slide2Body</c>)의 <c>{0}</c>을 설정된 패널 호스트로 치환한
    /// 문자열을 돌려줍니다.
    /// </summary>
    public static string Slide2Body(ILocalizationService loc, PlayerConfig config)
    {
        // Translations must double any literal braces and use only {0}; a stray brace or {1}
        // throws FormatException.
        return string.Format(loc.Current.Player.Pairing.Intro.Slide2Body, config.PanelHost);
    }
}
