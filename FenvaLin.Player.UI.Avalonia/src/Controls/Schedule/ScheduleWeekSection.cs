using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace FenvaLin.Player.UI.Avalonia.Controls.Schedule
{
    /**
     * @brief 설정기간 주간 섹션을 렌더한다.
     * 
     * @details
     * 7개 요일 행(색상·비율) + 범례 칩 + 비율 축 + 비활성/구간없음 노트를 한다.
     * 행 리스트와 범례는 `ScheduleViewModel`의 ObservableCollection에 바인딩된다
     * (계산·문자열 조립은 전부 VM). 라이트/다크는 공용 BizTheme 팔레트 DynamicResource로
     * 자동 해상 — 코드비하인드 분기 없다.
     */
    public partial class ScheduleWeekSection : UserControl
    {
        /**
         * @brief 빈 생성자.
         */
        public ScheduleWeekSection()
        {
            // Loads the AXAML tree; without it the card stays empty. Its compiled bindings expect
            // a ScheduleViewModel DataContext.
            InitializeComponent();
        }
    }
}
