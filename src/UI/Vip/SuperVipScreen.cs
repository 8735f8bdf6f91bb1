/*
 * Declares a screen bound to the SuperVipScreen scene whose view initialization simply initializes
 * its view.
 */
namespace Kiss.UI.Vip
{
    [ScreenResource("SuperVipScreen", typeof(SuperVipScreenView))]
    public class SuperVipScreen : VipScreenBase<SuperVipScreenView>
    {
        protected override void InitializeView()
        {
            _view.Initialize();
        }
    }
}
