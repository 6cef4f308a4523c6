/// <summary>
/// Groups digits in threes from the right with spaces and keeps a leading minus attached; for
/// example, 1234567 becomes "1 234 567".
/// </summary>
public class NumberStringFormat {
    public static string Format(int value)
    {
        return Format(value.ToString());
    }
    public static string Format(string number)
    {
        if (number.Length < 4)
        {
            return number;
        }

        for (int i = 3; i < number.Length - (number[0] == '-' ? 1 : 0); i += 4)
        {
            number = number.Insert(number.Length-i, " ");
        }

        return number;
    }
}
