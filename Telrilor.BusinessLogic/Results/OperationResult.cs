/*
 * Return type of the business services: a success flag and a message for the screen, plus, in the
 * generic form, a value such as a new product id or the opened JOURNAL.
 */
namespace Telrilor.BusinessLogic.Results
{
    /// <summary>Résultat d'une opération métier : succès ou refus, avec le message à afficher.</summary>
    public class OperationResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }

        public static OperationResult Ok(string message) { return new OperationResult { Success = true, Message = message }; }
        public static OperationResult Fail(string message) { return new OperationResult { Success = false, Message = message }; }
    }

    public class OperationResult<T> : OperationResult
    {
        public T Value { get; set; }

        public static OperationResult<T> Ok(T value, string message) { return new OperationResult<T> { Success = true, Value = value, Message = message }; }
        /// <summary>
        /// The new modifier hides the base Fail so that OperationResult&lt;T&gt;.Fail returns the
        /// typed result; Value then keeps its default, such as 0 or null.
        /// </summary>
        public static new OperationResult<T> Fail(string message) { return new OperationResult<T> { Success = false, Message = message }; }
    }
}
