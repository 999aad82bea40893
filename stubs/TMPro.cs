// Stand-in for TextMeshPro (TMPro): the game only imports the namespace.
namespace TMPro {}
