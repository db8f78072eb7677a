public class SqlXmlUtils
{
}
