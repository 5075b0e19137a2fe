namespace Sydenor.Backend.Common.Cancellation
{
  /// <summary>
  /// Static container with global definitions of application root cancellation source and its children
  /// </summary>
  public static class CancellationTokenSourceDefinitions
  {
    /// <summary>
    /// Id for definition of application root token source
    /// </summary>
    public const string RootTokenSourceId = "Root";

    /// <summary>
    /// Id for definition of application root token source child used for unauthorized API operation and operations by default.
    /// Automatically canceled if root token source is canceled
    /// </summary>
    public const string ApiOperationTokenSourceId = "OperationTokenSource";

    /// <summary>
    /// Id for definition of application root token source child used for user - specified API operation like logout, relogin, etc.
    /// Automatically canceled if root token source is canceled
    /// </summary>
    public const string AuthApiOperationTokenSourceId = "UserOperationTokenSource";

    /// <summary>
    /// Definition of root operations token.
    /// Canceling of this token cancels all provided child tokens.
    /// </summary>
    public static readonly TokenSourceDefinition OperationTokenDefinition =
      new TokenSourceDefinition(ApiOperationTokenSourceId, parentId: RootTokenSourceId);

    /// <summary>
    /// Definition of root user operation token.
    /// Canceling of this token cancels all provided child tokens.
    /// </summary>
    public static readonly TokenSourceDefinition UserOperationTokenDefinition =
      new TokenSourceDefinition(AuthApiOperationTokenSourceId, parentId: RootTokenSourceId);
    
    /// <summary>
    /// Definition of root token with children - operations and user operation definitions.
    /// Canceling of this token cancels all children tokens.
    /// </summary>
    public static readonly TokenSourceDefinition RootTokenDefinition = new TokenSourceDefinition(RootTokenSourceId);
  }
}
