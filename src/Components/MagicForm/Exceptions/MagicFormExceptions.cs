namespace ZenlaNia.Core.Essentials.Client.Components.MagicForm.Exceptions;

/// <summary>
/// An error the client expects, such as a refused request; a form records it without a popup.
/// </summary>
public class ZenlaNiaClientException : Exception
{
    public ZenlaNiaClientException(string message) : base(message)
    {
    }
}

/// <summary>
/// Input that cannot be accepted; a form records it without a popup.
/// </summary>
public class InvalidInputException : Exception
{
    public InvalidInputException(string message) : base(message)
    {
    }
}
