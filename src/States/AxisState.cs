namespace AxisDomain.States
{
    /// <summary>
    /// Axis state.
    /// </summary>
    public class AxisState
    {
        /// <summary>
        /// Status of success.
        /// </summary>
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// State error.
        /// </summary>
        public EStateErrors StateError { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisState"/> class.
        /// </summary>
        /// <param name="isSuccess">Operation status of success.</param>
        /// <param name="stateError">State error.</param>
        public AxisState(bool isSuccess, EStateErrors stateError = EStateErrors.NoError)
        {
            // Stores the outcome as given; the constructor does not check that a success carries
            // EStateErrors.NoError, so callers should test IsSuccess rather than the error value.
            this.IsSuccess = isSuccess;
            this.StateError = stateError;
        }
    }
}
