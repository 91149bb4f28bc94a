/// <summary>
/// Something an ActivationController waits on, such as a button.
/// </summary>
public interface ITrigger {
  bool isPressed { get; }
}
