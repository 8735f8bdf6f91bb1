/*
 * Views implementing this supply a DialogContentNote on request.
 */
namespace Kiss.UI
{
	public interface IMultiDialogView
	{
		DialogContentNote GetDialogContentNote();
	}
}
