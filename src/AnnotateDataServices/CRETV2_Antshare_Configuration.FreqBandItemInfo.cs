namespace AnnotateDataServices
{
}
