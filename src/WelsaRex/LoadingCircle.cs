namespace WelsaRex
{
    /// <summary>
    /// The progress circle of the wait dialogs, turning while Active.
    /// </summary>
    public class LoadingCircle : ProgressIndicator.ProgressIndicator
    {
        private bool bActive = false;

        public bool Active
        {
            get { return bActive; }
            set
            {
                bActive = value;
                if (bActive)
                {
                    Start();
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
