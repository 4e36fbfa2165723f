// Namespaces of the project's utility code that the games import but whose types they do not use.

namespace EduUtils.Common
{
}

namespace EduUtils.Text
{
}

namespace EduUtils.Utils
{
}

namespace EduUtils.MathUtil
{
}

namespace EduUtils.Animation
{
}

namespace EduUtils.RemoteConfig
{
}
