namespace Mibevex.SunWin.Logic.ViewModel
{
   /// <summary>An item of the local inference tree: an installation or a worker.</summary>
   public abstract class LocalInferenceTreeItemViewModel : ViewModelBase
   {
      private bool _IsSelected;

      public bool IsSelected { get => _IsSelected; set => SetField(ref _IsSelected, value); }
   }
}
