/// <summary>
/// Callback signature taking one ParagraphListening_OperationItemCtrl and returning nothing.
/// </summary>
public delegate void PointerEventDelegate(ParagraphListening_OperationItemCtrl operationItem);
