/// <summary>
/// Класс пары элементов.
/// </summary>
/// <typeparam name="D">Первый элемент (D для double).</typeparam>
/// <typeparam name="I">Второй элемент (I для int).</typeparam>
public class Pair <D,I> {
	/// <summary>
	/// Первый элемент пары. Public для удобства использвания.
	/// </summary>
	public D X;
	/// <summary>
	/// Второй элемент пары. Public для удобства использвания.
	/// </summary>
	public I Y;
	/// <summary>
	/// Конструктор, который инициализирует пару.
	/// </summary>
	/// <param name="nD">Первый элемент.</param>
	/// <param name="nI">Второй элемент.</param>
	public Pair(D nD, I nI)
	{
		// DropManager reads X as the weight and Y as the dropped item.
		X = nD;
		Y = nI;
	}
	/// <summary>
	/// Функция клонирования пары на случай если пара является объектом класса.
	/// </summary>
	/// <returns>Клонированная пара.</returns>
	public Pair<D,I> Clone()
	{
		// Copies X and Y by assignment, so reference-type members stay shared with the original
		// pair.
		return new Pair<D,I>(X,Y);
	}
}
